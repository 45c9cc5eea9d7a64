/*
 * Builds the settings for an Applitools Eyes session from a test action's parameters and registers
 * the resulting resource with the shared ResourceManager. Execute calls three builders, one for
 * the Eyes settings, one for the optional web proxy and one for the screenshot settings. It hands
 * their results to a new ApplitoolsEyesResource and stores that resource under the session name's
 * input value. Where a parameter may be missing, it is read through null-conditional access and
 * falls back to null, an empty string, -1 or Size.Empty. The action reports a pass whenever no
 * step throws.
 */
using Sellevia.Automation.AutomationInstructions.Dynamic.Values;
using Sellevia.Automation.Creation;
using Sellevia.Automation.Engines;
using Sellevia.Automation.Engines.SpecialExecutionTasks;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Attributes;
using Sellevia.Automation.AutomationInstructions.TestActions;
using Sellevia.Automation.Resources;
using Sellevia.Automation.SpecialExecutionTasks.Resource;
using System.Drawing;
using System.Net;
using System;

namespace Sellevia.Automation.SpecialExecutionTasks
{
    
    [SpecialExecutionTaskName("ApplitoolsCreateSession")]
    public class ApplitoolsCreateSession : SpecialExecutionTask
    {
        public ApplitoolsCreateSession(Validator validator)
            : base(validator)
        {
        }

        public override ActionResult Execute(ISpecialExecutionTaskTestAction testAction)
        {
            IParameter parameterName = testAction.GetParameter("Applitools Session Name", false, null);

            // All three builders run before the resource is registered, so a parse or URI error in
            // any of them stops the action before anything is added. The proxy argument is null
            // when no Proxy parameter exists.
            ApplitoolsEyesResource resource = new ApplitoolsEyesResource(GetApplitoolsSettingsFromParameters(testAction),
                GetWebProxyFromParameters(testAction), GetScreenshotSettingsFromParameters(testAction));
            // The session name's input value is the key the resource is stored under.
            ResourceManager.Instance.Add(parameterName.GetAsInputValue().Value,
                resource);

            // There is no failure result here; problems surface only as exceptions from the steps
            // above.
            return new PassedActionResult();
        }

        protected ApplitoolsEyesSettings GetApplitoolsSettingsFromParameters(ISpecialExecutionTaskTestAction testAction)
        {
            IParameter serverUrlParameter = testAction.GetParameter("Server URL", true, new[] { ActionMode.Input });
            IParameter apiKeyParameter = testAction.GetParameter("API Key", true, new[] { ActionMode.Input });
            IParameter hostOsParameter = testAction.GetParameter("Host OS", true, new[] { ActionMode.Input });
            IParameter hostAppParameter = testAction.GetParameter("Host App", true, new[] { ActionMode.Input });
            IParameter appNameParameter = testAction.GetParameter("App Name", false, new[] { ActionMode.Input });
            IParameter testNameParameter = testAction.GetParameter("Test Name", true, new[] { ActionMode.Input });
            IParameter viewportParameter = testAction.GetParameter("View Port", true, new[] { ActionMode.Input, ActionMode.Select });
            // Width and Height are looked up only when View Port exists; otherwise the
            // null-conditional leaves them null.
            IParameter viewportWidthParameter = viewportParameter?.GetChildParameter("Width", false, new[] { ActionMode.Input });
            IParameter viewportHeightParameter = viewportParameter?.GetChildParameter("Height", false, new[] { ActionMode.Input });

            return new ApplitoolsEyesSettings
            {
                ServerUrl = serverUrlParameter?.GetAsInputValue()?.Value,
                ApiKey = apiKeyParameter?.GetAsInputValue().Value,
                HostOs = hostOsParameter?.GetAsInputValue().Value,
                HostApp = hostAppParameter?.GetAsInputValue().Value,
                AppName = appNameParameter?.GetAsInputValue().Value,
                TestName = testNameParameter?.GetAsInputValue().Value,
                ViewPort = viewportParameter == null
                    ? Size.Empty
                    : new Size(int.Parse(viewportWidthParameter?.GetAsInputValue().Value ?? string.Empty),
                        int.Parse(viewportHeightParameter?.GetAsInputValue().Value ?? string.Empty))
            };
        }

        protected ScreenshotSettings GetScreenshotSettingsFromParameters(ISpecialExecutionTaskTestAction testAction)
        {
            IParameter screenshotSettingsParameter = testAction.GetParameter("Screenshot Settings", true, new[] { ActionMode.Input, ActionMode.Select });
            IParameter offsetTopParameter = screenshotSettingsParameter?.GetChildParameter("Header Offset", true, new[] { ActionMode.Input });
            IParameter offsetBottomParameter = screenshotSettingsParameter?.GetChildParameter("Footer Offset", true, new[] { ActionMode.Input });
            IParameter waitAfterScrollParameter = screenshotSettingsParameter?.GetChildParameter("Wait after Scrolling", true, new[] { ActionMode.Input });
            // The directory is taken from a child of Screenshot Settings first, and from a
            // top-level parameter of the same name only when that child or its parent is absent.
            IParameter screenshotDirectoryParameter = screenshotSettingsParameter?.GetChildParameter("Local Screenshot Directory", true, new[] { ActionMode.Input }) ?? testAction?.GetParameter("Local Screenshot Directory", true, new[] { ActionMode.Input });

            // The header and footer offsets stay unparsed strings, while the scroll wait is
            // converted to a number here.
            return new ScreenshotSettings()
            {
                ScreenshotDirectory = screenshotDirectoryParameter?.GetAsInputValue().Value,
                OffsetTop = offsetTopParameter?.GetAsInputValue().Value,
                OffsetBottom = offsetBottomParameter?.GetAsInputValue().Value,
                WaitAfterScroll = int.TryParse(waitAfterScrollParameter?.GetAsInputValue().Value, out int time) ? time : -1
            };
        }

        protected WebProxy GetWebProxyFromParameters(ISpecialExecutionTaskTestAction testAction)
        {
            IParameter proxyParameter = testAction.GetParameter("Proxy", true, new[] { ActionMode.Select });
            // With no Proxy parameter, the caller passes a null proxy to the resource.
            if (proxyParameter == null)
                return null;
            IParameter proxyAddressParameter = proxyParameter.GetChildParameter("Proxy Address", false, new[] { ActionMode.Input });
            IParameter proxyPortParameter = proxyParameter.GetChildParameter("Proxy Port", true, new[] { ActionMode.Input });
            IParameter domainParameter = proxyParameter.GetChildParameter("Domain", true, new[] { ActionMode.Input });
            IParameter usernameParameter = proxyParameter.GetChildParameter("Username", true, new[] { ActionMode.Input });
            IParameter passwordParameter = proxyParameter.GetChildParameter("Password", true, new[] { ActionMode.Input });

            // Proxy Address is dereferenced without a null check, so it must be present whenever
            // Proxy is.
            string address = proxyAddressParameter.GetAsInputValue().Value;
            // The port is appended only when it exists and parses as an integer: address A with
            // port "8080" becomes "A:8080". A non-numeric port leaves the address unchanged.
            if (proxyPortParameter != null && int.TryParse(proxyPortParameter.GetAsInputValue().Value, out int port))
            {
                address = $"{address}:{port}";
            }

            string domain = domainParameter?.GetAsInputValue().Value ?? string.Empty;
            string username = usernameParameter?.GetAsInputValue().Value ?? string.Empty;
            string password = passwordParameter?.GetAsInputValue().Value ?? string.Empty;


            WebProxy webProxy = new WebProxy()
            {
                Address = new Uri(address)
            };

            // Credentials are attached only when both username and password are non-empty. The
            // domain may stay empty.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                webProxy.Credentials = new NetworkCredential(username, password, domain);
            }
            return webProxy;
        }
    }
}
