/*
 * Exercises the create and close tasks through stub steps and the process-wide
 * ResourceManager.Instance, which both the tasks and these tests reach. Create tests run
 * ApplitoolsCreateSession, then take the resource back out with TryRemove, which checks the
 * registration and frees the name in one call. Close tests either create a session through the
 * task or add an ApplitoolsEyesResource directly. They then run ApplitoolsCloseSession and turn
 * its ActionResult into an ExecutionResult to check state, message, details and fail reasons. Each
 * test uses its own session name, so no test meets an entry another one left in the shared
 * singleton.
 */
using System;
using System.Linq;
using System.Net;
using Applitools;
using Sellevia.Automation.AutomationInstructions.TestActions;
using Sellevia.Automation.Contract.Results;
using Sellevia.Automation.Creation;
using Sellevia.Automation.Engines;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Results;
using Sellevia.Automation.Execution.Results;
using Sellevia.Automation.Resources;
using Sellevia.Automation.SpecialExecutionTasks.Resource;
using Sellevia.Automation.SpecialExecutionTasks.Results;
using Xunit;

namespace Sellevia.Automation.SpecialExecutionTasks.Tests
{
    public class CreateSessionTests
    {
        /// <summary>
        /// Runs the create task as a passing step and takes its resource back out of ResourceManager.
        /// </summary>
        private static ApplitoolsEyesResource Create(string sessionName, params string[] assignments)
        {
            // Prepend puts the session name first, so it is the step's first parameter whatever
            // assignments follow.
            SpecialExecutionTaskTestAction step = new SpecialExecutionTaskTestAction("ApplitoolsCreateSession",
                assignments.Prepend($"Applitools Session Name={sessionName}").ToArray());
            // IsType checks the exact type, so a subclass of PassedActionResult would fail this
            // assertion.
            Assert.IsType<PassedActionResult>(new ApplitoolsCreateSession(new Validator()).Execute(step));
            // TryRemove succeeds only for an ApplitoolsEyesResource under that name, and it
            // removes this test's entry from the singleton.
            Assert.True(ResourceManager.Instance.TryRemove(sessionName, out ApplitoolsEyesResource resource));
            return resource;
        }

        [Fact]
        public void CreateOpensEyesWithAllGivenParameters()
        {
            // Names with a slash become Input children of the Select groups View Port, Screenshot
            // Settings and Proxy; the rest are top-level Input parameters.
            ApplitoolsEyesResource resource = Create("full", "Server URL=http://localhost:8080", "API Key=key",
                "Host OS=Linux", "Host App=Chrome", "App Name=Shop", "Test Name=Login",
                "View Port/Width=1280", "View Port/Height=800",
                "Screenshot Settings/Header Offset=10", "Screenshot Settings/Footer Offset=20",
                "Screenshot Settings/Wait after Scrolling=300", "Screenshot Settings/Local Screenshot Directory=shots",
                "Proxy/Proxy Address=http://localhost", "Proxy/Proxy Port=3128", "Proxy/Domain=corp",
                "Proxy/Username=user", "Proxy/Password=secret");

            Assert.Equal(("http://localhost:8080", "key", "Linux", "Chrome"),
                (resource.Eyes.ServerUrl, resource.Eyes.ApiKey, resource.Eyes.HostOS, resource.Eyes.HostApp));
            Assert.Equal(("Login", "Shop"), (resource.Eyes.SessionResults.Name, resource.Eyes.SessionResults.AppName));
            Assert.Equal(new Uri("http://localhost:3128"), resource.Eyes.Proxy.Address);
            NetworkCredential credential = Assert.IsType<NetworkCredential>(resource.Eyes.Proxy.Credentials);
            Assert.Equal(("user", "secret", "corp"), (credential.UserName, credential.Password, credential.Domain));
            ScreenshotSettings screenshotSettings = resource.ScreenshotSettings;
            // The offsets are expected to stay the strings "10" and "20", while the wait becomes
            // the int 300.
            Assert.Equal(("10", "20", 300, "shots"), (screenshotSettings.OffsetTop, screenshotSettings.OffsetBottom,
                screenshotSettings.WaitAfterScroll, screenshotSettings.ScreenshotDirectory));
        }

        [Fact]
        public void CreateThrowsForAViewPortWidthThatIsNoNumberAndRegistersNothing()
        {
            SpecialExecutionTaskTestAction step = new SpecialExecutionTaskTestAction("ApplitoolsCreateSession",
                "Applitools Session Name=wide", "App Name=Shop", "View Port/Width=wide", "View Port/Height=800");

            // The FormatException is expected to leave Execute as an exception rather than come
            // back as a failed result.
            Assert.Throws<FormatException>(() => new ApplitoolsCreateSession(new Validator()).Execute(step));
            // No resource may be left under the name after the failed create.
            Assert.False(ResourceManager.Instance.TryRemove("wide", out ApplitoolsEyesResource _));
        }

        [Fact]
        public void CreateKeepsTheProxyAddressForAPortThatIsNoNumberAndGivesNoCredentialsWithoutPassword()
        {
            ApplitoolsEyesResource resource = Create("proxy", "App Name=Shop",
                "Proxy/Proxy Address=http://localhost", "Proxy/Proxy Port=port", "Proxy/Username=user");

            // A port of "port" is expected to be dropped while the address is kept.
            Assert.Equal(new Uri("http://localhost"), resource.Eyes.Proxy.Address);
            // Username alone, with no Password, is expected to give no credentials at all.
            Assert.Null(resource.Eyes.Proxy.Credentials);
        }

        [Fact]
        public void CreateTakesATopLevelScreenshotDirectoryWithoutScreenshotSettings()
        {
            // Local Screenshot Directory is given at top level here, with no Screenshot Settings
            // group.
            ApplitoolsEyesResource resource = Create("directory", "App Name=Shop", "Local Screenshot Directory=shots");

            Assert.Equal("shots", resource.ScreenshotSettings.ScreenshotDirectory);
            // -1 is the ScreenshotSettings value for a wait that was not given.
            Assert.Equal(-1, resource.ScreenshotSettings.WaitAfterScroll);
        }
    }

    public class CloseSessionTests
    {
        /// <summary>
        /// The stub CreateExecutionResult joins Prefix and InnerMessage with a space and copies
        /// Details, so the message and details checked below come from the ActionResult the close
        /// task returned.
        /// </summary>
        private static ExecutionResult Close(SpecialExecutionTaskTestAction step, out ActionResult result)
        {
            result = new ApplitoolsCloseSession(new Validator()).Execute(step);
            return result.CreateExecutionResult(new ExecutionResult[0], "step", DateTime.Now, DateTime.Now);
        }

        [Fact]
        public void ClosePassesWithTheSessionAndThenReportsItNotFound()
        {
            new ApplitoolsCreateSession(new Validator()).Execute(new SpecialExecutionTaskTestAction("ApplitoolsCreateSession",
                "Applitools Session Name=close", "Server URL=http://localhost:8080/", "App Name=Shop", "Test Name=Login"));
            SpecialExecutionTaskTestAction step = new SpecialExecutionTaskTestAction("ApplitoolsCloseSession", "Applitools Session Name=close");

            ExecutionResult executionResult = Close(step, out ActionResult result);

            Assert.IsType<EyeVerifyPassedActionResult>(result);
            Assert.Equal(ExecutionResultState.Passed, executionResult.State);
            Assert.StartsWith("http://localhost:8080/sessions/", executionResult.Details);
            // The expected message puts the session URL from Details on its own line, between two
            // newlines.
            Assert.StartsWith($"Test 'Login' of 'Shop' passed. See details at \n{executionResult.Details}\n", executionResult.Message);

            // The first close took the session out of ResourceManager, so running the same step
            // again finds nothing under "close".
            executionResult = Close(step, out result);

            Assert.IsType<NotFoundFailedActionResult>(result);
            Assert.Equal(ExecutionResultState.Failed, executionResult.State);
            // Parameters[0] is this step's only parameter, the session name, and the close task is
            // expected to set its not-found result on it.
            Assert.IsType<NotFoundFailedActionResult>(step.Parameters[0].Result);
        }

        [Theory]
        [InlineData(true, TestResultsStatus.Passed, "New test ended.", FailReason.FunctionalError)]
        [InlineData(false, TestResultsStatus.Unresolved, "Differences found.", FailReason.FunctionalError)]
        [InlineData(false, TestResultsStatus.Failed, "Failed test ended.", FailReason.Technical)]
        public void CloseFailsForEyesResultsThatDidNotPass(bool isNew, TestResultsStatus status, string prefix, FailReason failReason)
        {
            // The constructor opens the stub Eyes, so SessionResults is set and can be changed
            // before closing; no proxy is passed.
            ApplitoolsEyesResource resource = new ApplitoolsEyesResource(
                new ApplitoolsEyesSettings { AppName = "Shop", TestName = "Login" }, null, new ScreenshotSettings());
            TestResults testResults = resource.Eyes.SessionResults;
            (testResults.IsNew, testResults.Status, testResults.Mismatches) = (isNew, status, 2);
            // The prefix doubles as the session name, so each row registers under its own name.
            ResourceManager.Instance.Add(prefix, resource);

            ExecutionResult executionResult = Close(new SpecialExecutionTaskTestAction("ApplitoolsCloseSession", $"Applitools Session Name={prefix}"), out ActionResult result);

            Assert.IsType<EyeVerifyFailedActionResult>(result);
            Assert.Equal(ExecutionResultState.Failed, executionResult.State);
            // A new test and found differences are expected as FunctionalError, and a failed test
            // as Technical. The same reason is expected in both MyFailReason and FailReasons.
            Assert.Equal(failReason, executionResult.MyFailReason);
            Assert.Equal(new[] { failReason }, executionResult.FailReasons);
            // The status is lowercased into the message, so the first row expects "New test ended.
            // Test 'Login' of 'Shop' passed.".
            Assert.StartsWith($"{prefix} Test 'Login' of 'Shop' {status.ToString().ToLower()}.", executionResult.Message);
            Assert.Contains("\nMismatches: 2 \r\n", executionResult.Message);
            // Matches stays 0 in these results, and the test expects that line to be left out
            // while the Mismatches count of 2 is shown.
            Assert.DoesNotContain("\nMatches:", executionResult.Message);
        }
    }
}
