// The example start: does the engine's part for one test case whose steps are the arguments.
// A word without '=' names the task of a new step; each "Name=Value" after it is an Input
// parameter of that step, and "Group/Name=Value" a child of the Select parameter Group.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sellevia.Automation.AutomationInstructions.TestActions;
using Sellevia.Automation.Contract.Results;
using Sellevia.Automation.Creation;
using Sellevia.Automation.Engines.SpecialExecutionTasks;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Attributes;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Results;

namespace Sellevia.Automation.SpecialExecutionTasks.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            List<SpecialExecutionTaskTestAction> steps = new List<SpecialExecutionTaskTestAction>();
            foreach (string arg in args)
            {
                if (arg.Contains('='))
                    steps.Last().Add(arg);
                else
                    steps.Add(new SpecialExecutionTaskTestAction(arg));
            }

            bool passed = true;
            foreach (SpecialExecutionTaskTestAction step in steps)
            {
                ExecutionResult result = Run(step);
                passed &= result.State == ExecutionResultState.Passed;
                string failReasons = result.FailReasons.Count > 0 ? $" ({string.Join(", ", result.FailReasons)})" : "";
                Console.WriteLine($"{step.Name}: {result.State}{failReasons}");
                if (!string.IsNullOrEmpty(result.Message))
                    Console.WriteLine(result.Message.TrimEnd());
                if (!string.IsNullOrEmpty(result.Details))
                    Console.WriteLine($"Details: {result.Details}");
            }
            return passed ? 0 : 1;
        }

        /// <summary>
        /// Runs the step with a new Validator; a step that throws has failed with the exception's message.
        /// </summary>
        private static ExecutionResult Run(SpecialExecutionTaskTestAction step)
        {
            try
            {
                Type taskType = typeof(ApplitoolsCreateSession).Assembly.GetTypes()
                    .FirstOrDefault(t => t.GetCustomAttribute<SpecialExecutionTaskNameAttribute>()?.Name == step.Name)
                    ?? throw new ArgumentException($"No task is named '{step.Name}'.");
                SpecialExecutionTask task = (SpecialExecutionTask)Activator.CreateInstance(taskType, new Validator());
                DateTime startTime = DateTime.Now;
                return task.Execute(step).CreateExecutionResult(new ExecutionResult[0], Guid.NewGuid().ToString(), startTime, DateTime.Now);
            }
            catch (Exception ex)
            {
                return new ExecutionResult(ExecutionResultState.Failed, ex.Message, null);
            }
        }
    }
}
