/*
 * Base for the results of closing an Eyes session. It keeps the Applitools test results and builds
 * the text shown for them, while subclasses decide the pass flag and execution state.
 */
using System;
using Applitools;
using Sellevia.Automation.Contract.Results;
using Sellevia.Automation.Engines;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Results;
using Sellevia.Automation.Execution.Results;

namespace Sellevia.Automation.SpecialExecutionTasks.Results
{
    public abstract class EyeVerifyActionResult : ActionResult
    {
        protected EyeVerifyActionResult(TestResults testresult)
        {
            TestResults = testresult;
        }
        protected EyeVerifyActionResult(TestResults testresult, string prefix)
        {
            TestResults = testresult;
            Prefix = prefix;
        }

        public TestResults TestResults { get; }

        /// <summary>
        /// Details is the results link, or null when no results were given.
        /// </summary>
        public override string Details => TestResults?.Url;

        /// <summary>
        /// Sealed so every subclass shares this one property; the one-argument constructor leaves
        /// it unset.
        /// </summary>
        public sealed override string Prefix { get; set; }

        /// <summary>
        /// Builds a summary from the name, the app, the lower-cased status and the link, then one
        /// line for each count above zero. For example, Matches 3 and Mismatches 0 give only
        /// "Matches: 3". Unlike Details, this expects TestResults to be set.
        /// </summary>
        public override string InnerMessage => $@"Test '{TestResults.Name}' of '{TestResults.AppName}' {TestResults.Status.ToString().ToLower()}. See details at 
{TestResults.Url}
{(TestResults.Matches > 0 ? $"Matches: {TestResults.Matches} \r\n" : "")}{(TestResults.Mismatches > 0 ? $"Mismatches: {TestResults.Mismatches} \r\n" : "")}{(TestResults.NoneMatches > 0 ? $"None Matches: {TestResults.NoneMatches} \r\n" : "")}{(TestResults.ExactMatches > 0 ? $"Exact Matches: {TestResults.ExactMatches} \r\n" : "")}{(TestResults.StrictMatches > 0 ? $"Strict Matches: {TestResults.StrictMatches} \r\n" : "")}{(TestResults.ContentMatches > 0 ? $"Content Matches: {TestResults.ContentMatches} \r\n" : "")}{(TestResults.LayoutMatches > 0 ? $"Layout Matches: {TestResults.LayoutMatches} \r\n" : "")}{(TestResults.Missing > 0 ? $"Missing: {TestResults.Missing} \r\n" : "")}";

        public abstract override ExecutionResultState GetStateFromActionResult();
        public abstract override bool Passed { get; }
    }
}
