/*
 * Plain settable values that ApplitoolsEyesResource copies onto a new Eyes object before passing
 * AppName, TestName and ViewPort to Eyes.Open.
 */
using System.Drawing;

namespace Sellevia.Automation.SpecialExecutionTasks.Resource
{
    /// <summary>
    /// What the Eyes session is opened with.
    /// </summary>
    public class ApplitoolsEyesSettings
    {
        public string ServerUrl { get; set; }
        public string ApiKey { get; set; }
        public string HostOs { get; set; }
        public string HostApp { get; set; }
        public string AppName { get; set; }
        public string TestName { get; set; }
        public Size ViewPort { get; set; }
    }
}
