using System.Net;
using Applitools.Images;
using Sellevia.Automation.SpecialExecutionTasks.Resource.Interfaces;

namespace Sellevia.Automation.SpecialExecutionTasks.Resource
{
    /// <summary>
    /// An open Eyes session, kept under its session name until the close task ends it.
    /// </summary>
    public class ApplitoolsEyesResource : IApplitoolsEyesResource
    {
        public ApplitoolsEyesResource(ApplitoolsEyesSettings eyesSettings, WebProxy webProxy, ScreenshotSettings screenshotSettings)
        {
            ScreenshotSettings = screenshotSettings;
            Eyes = new Eyes
            {
                ServerUrl = eyesSettings.ServerUrl,
                ApiKey = eyesSettings.ApiKey,
                Proxy = webProxy,
                HostOS = eyesSettings.HostOs,
                HostApp = eyesSettings.HostApp
            };
            Eyes.Open(eyesSettings.AppName, eyesSettings.TestName, eyesSettings.ViewPort);
        }

        public Eyes Eyes { get; }

        /// <summary>
        /// Kept for the steps that take screenshots.
        /// </summary>
        public ScreenshotSettings ScreenshotSettings { get; }

        /// <summary>
        /// Aborts the session if it was not closed.
        /// </summary>
        public void Dispose()
        {
            Eyes.AbortIfNotClosed();
        }
    }
}
