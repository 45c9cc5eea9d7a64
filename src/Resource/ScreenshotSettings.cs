namespace Sellevia.Automation.SpecialExecutionTasks.Resource
{
    /// <summary>
    /// How the steps that take screenshots take them; a WaitAfterScroll of -1 means none was given.
    /// </summary>
    public class ScreenshotSettings
    {
        public string ScreenshotDirectory { get; set; }
        public string OffsetTop { get; set; }
        public string OffsetBottom { get; set; }
        public int WaitAfterScroll { get; set; }
    }
}
