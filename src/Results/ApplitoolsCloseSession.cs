/*
 * Ends a named visual-check session. The task reads a session name from its parameter, takes the
 * matching Eyes resource out of the shared ResourceManager, closes it and maps the outcome to a
 * passed or failed result that carries the Applitools test results. Because the resource is
 * removed before closing and disposed afterwards, a second close under the same name finds nothing
 * unless the name is registered again.
 */
using Applitools;
using Sellevia.Automation.AutomationInstructions.Dynamic.Values;
using Sellevia.Automation.AutomationInstructions.TestActions;
using Sellevia.Automation.Creation;
using Sellevia.Automation.Engines;
using Sellevia.Automation.Engines.SpecialExecutionTasks;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Attributes;
using Sellevia.Automation.Execution.Results;
using Sellevia.Automation.Resources;
using Sellevia.Automation.SpecialExecutionTasks.Resource;

namespace Sellevia.Automation.SpecialExecutionTasks.Results
{
    [SpecialExecutionTaskName("ApplitoolsCloseSession")]
    public class ApplitoolsCloseSession : SpecialExecutionTask
    {
        public ApplitoolsCloseSession(Validator validator) : base(validator)
        {
        }

        public override ActionResult Execute(ISpecialExecutionTaskTestAction testAction)
        {
            IParameter param = testAction.GetParameter("Applitools Session Name");

            // Removal happens before the close, so the name is unregistered even if closing fails;
            // a missing name marks both the parameter and the action as not found.
            if (!ResourceManager.Instance.TryRemove(param.GetAsInputValue().Value, out ApplitoolsEyesResource eyesResource))
            {
                //not found? set fail message
                testAction.SetResultForParameter(param, new NotFoundFailedActionResult("Resource was not found"));
                //return Fail
                return new NotFoundFailedActionResult("Resource was not found");
            }

            try
            {
                // A normal return from Close counts as a pass with its test results attached.
                return new EyeVerifyPassedActionResult(eyesResource.Eyes.Close());
            }
            catch (NewTestException ex)
            {
                // New tests and found differences fall back to the default functional fail reason;
                // only the failed-test case is marked technical.
                return new EyeVerifyFailedActionResult(ex.TestResults, "New test ended.");
            }
            catch (global::Applitools.Exceptions.DiffsFoundException ex)
            {
                return new EyeVerifyFailedActionResult(ex.TestResults, "Differences found.");
            }
            catch (TestFailedException ex)
            {
                return new EyeVerifyFailedActionResult(ex.TestResults, "Failed test ended.", FailReason.Technical);
            }
            finally
            {
                // The removed resource is released whether the close passed, failed or threw.
                eyesResource.Dispose();
            }
        }
    }
}
