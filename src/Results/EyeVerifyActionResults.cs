/*
 * Holds the two concrete outcomes of closing an Eyes session: a failed result that carries a fail
 * reason into the execution result, and a passed one. Both take their message and details from the
 * shared base. They differ only in their pass state and, for the failed result, the fail reason.
 */
using System;
using System.Collections.Generic;
using Applitools;
using Sellevia.Automation.Contract.Results;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Results;
using Sellevia.Automation.Execution.Results;
using Sellevia.Automation.SpecialExecutionTasks.Resource;

namespace Sellevia.Automation.SpecialExecutionTasks.Results
{
    public class EyeVerifyFailedActionResult : EyeVerifyActionResult
    {
        /// <summary>
        /// Without a given reason, the failure is treated as functional; ApplitoolsCloseSession
        /// passes Technical for failed tests.
        /// </summary>
        public EyeVerifyFailedActionResult(TestResults testresult, FailReason failReason = FailReason.FunctionalError) : base(testresult)
        {
            FailReason = failReason;
        }

        public EyeVerifyFailedActionResult(TestResults testresult,string prefix, FailReason failReason = FailReason.FunctionalError) : base(testresult, prefix)
        {
            FailReason = failReason;
        }

        public override bool Passed
        {
            get => false;
        }

        public FailReason FailReason { get; set; }

        public override ExecutionResultState GetStateFromActionResult()
        {
            return ExecutionResultState.Failed;
        }
        /// <summary>
        /// Extends the base execution result by setting the fail reason as its own and adding it
        /// through AddFailReason. A reason changed through the setter after construction is still
        /// the one reported.
        /// </summary>
        public override ExecutionResult CreateExecutionResult(IEnumerable<ExecutionResult> innerResults, string surrogateId, DateTime startTime, DateTime endTime)
        {
            ExecutionResult executionResult = base.CreateExecutionResult(innerResults, surrogateId, startTime, endTime);
            executionResult.MyFailReason = FailReason;
            executionResult.AddFailReason(FailReason);
            return executionResult;
        }
    }

    /// <summary>
    /// Passed results take no prefix, so their Prefix stays unset.
    /// </summary>
    public class EyeVerifyPassedActionResult : EyeVerifyActionResult
    {
        public EyeVerifyPassedActionResult(TestResults testresult) : base(testresult) { }

        public override bool Passed
        {
            get => true;
        }

        public override ExecutionResultState GetStateFromActionResult()
        {
            return ExecutionResultState.Passed;
        }
    }
}
