// A plain stand-in for the automation engine's API that loads the special execution tasks:
// only the members the tasks call, plus the step and parameter classes the engine fills.
using System;
using System.Collections.Generic;
using Sellevia.Automation.AutomationInstructions.Dynamic.Values;
using Sellevia.Automation.AutomationInstructions.TestActions;
using Sellevia.Automation.Contract.Results;
using Sellevia.Automation.Creation;
using Sellevia.Automation.Engines;
using Sellevia.Automation.Engines.SpecialExecutionTasks.Results;
using Sellevia.Automation.Execution.Results;

namespace Sellevia.Automation.AutomationInstructions.Dynamic.Values
{
    public interface IInputValue
    {
        string Value { get; }
    }
}

namespace Sellevia.Automation.AutomationInstructions.TestActions
{
    public enum ActionMode
    {
        Input,
        Select
    }

    public interface IParameter
    {
        IInputValue GetAsInputValue();

        IParameter GetChildParameter(string name, bool optional, ActionMode[] allowedActionModes);
    }

    public interface ISpecialExecutionTaskTestAction
    {
        IParameter GetParameter(string name, bool optional = false, ActionMode[] allowedActionModes = null);

        void SetResultForParameter(IParameter parameter, ActionResult result);
    }

    public class Parameter : IParameter, IInputValue
    {
        public Parameter(string name, ActionMode actionMode, string value)
        {
            Name = name;
            ActionMode = actionMode;
            Value = value;
        }

        public string Name { get; }

        public ActionMode ActionMode { get; }

        public string Value { get; }

        public List<Parameter> Children { get; } = new List<Parameter>();

        /// <summary>
        /// The result a task set for this parameter, null while none is set.
        /// </summary>
        public ActionResult Result { get; set; }

        public IInputValue GetAsInputValue()
        {
            return this;
        }

        public IParameter GetChildParameter(string name, bool optional, ActionMode[] allowedActionModes)
        {
            return Find(Children, name, optional, allowedActionModes);
        }

        /// <summary>
        /// A missing parameter is null when optional and an error when not; so is one whose action
        /// mode is not allowed, where allowed modes are given.
        /// </summary>
        internal static Parameter Find(List<Parameter> parameters, string name, bool optional, ActionMode[] allowedActionModes)
        {
            Parameter parameter = parameters.Find(p => p.Name == name);
            if (parameter == null)
            {
                return optional ? null : throw new ArgumentException($"The parameter '{name}' is missing.");
            }
            if (allowedActionModes != null && Array.IndexOf(allowedActionModes, parameter.ActionMode) < 0)
            {
                throw new ArgumentException($"The parameter '{name}' may not have the action mode {parameter.ActionMode}.");
            }
            return parameter;
        }
    }

    /// <summary>
    /// One step of a test case: the task's name and its parameters.
    /// </summary>
    public class SpecialExecutionTaskTestAction : ISpecialExecutionTaskTestAction
    {
        public SpecialExecutionTaskTestAction(string name, params string[] assignments)
        {
            Name = name;
            foreach (string assignment in assignments)
            {
                Add(assignment);
            }
        }

        public string Name { get; }

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Adds "Name=Value" as an Input parameter, and "Group/Name=Value" as an Input child of the
        /// Select parameter Group.
        /// </summary>
        public void Add(string assignment)
        {
            int equals = assignment.IndexOf('=');
            string[] path = assignment.Substring(0, equals).Split('/', 2);
            Parameter parameter = new Parameter(path[path.Length - 1], ActionMode.Input, assignment.Substring(equals + 1));
            if (path.Length == 1)
            {
                Parameters.Add(parameter);
                return;
            }
            Parameter group = Parameter.Find(Parameters, path[0], true, null);
            if (group == null)
            {
                group = new Parameter(path[0], ActionMode.Select, null);
                Parameters.Add(group);
            }
            group.Children.Add(parameter);
        }

        public IParameter GetParameter(string name, bool optional = false, ActionMode[] allowedActionModes = null)
        {
            return Parameter.Find(Parameters, name, optional, allowedActionModes);
        }

        public void SetResultForParameter(IParameter parameter, ActionResult result)
        {
            ((Parameter)parameter).Result = result;
        }
    }
}

namespace Sellevia.Automation.Creation
{
    public class Validator
    {
    }
}

namespace Sellevia.Automation.Contract.Results
{
    public enum ExecutionResultState
    {
        Passed,
        Failed
    }
}

namespace Sellevia.Automation.Execution.Results
{
    public enum FailReason
    {
        FunctionalError,
        Technical
    }
}

namespace Sellevia.Automation.Engines
{
    public abstract class ActionResult
    {
        private readonly string innerMessage;

        protected ActionResult(string innerMessage = null)
        {
            this.innerMessage = innerMessage;
        }

        public virtual bool Passed => false;

        public virtual string Prefix { get; set; }

        public virtual string InnerMessage => innerMessage;

        public virtual string Details => null;

        public virtual ExecutionResultState GetStateFromActionResult()
        {
            return Passed ? ExecutionResultState.Passed : ExecutionResultState.Failed;
        }

        /// <summary>
        /// The step's result: its state, the prefix before the inner message, and the details.
        /// </summary>
        public virtual ExecutionResult CreateExecutionResult(IEnumerable<ExecutionResult> innerResults, string surrogateId, DateTime startTime, DateTime endTime)
        {
            string message = string.IsNullOrEmpty(Prefix) ? InnerMessage : $"{Prefix} {InnerMessage}";
            return new ExecutionResult(GetStateFromActionResult(), message, Details);
        }
    }

    public class PassedActionResult : ActionResult
    {
        public override bool Passed => true;
    }

    public class NotFoundFailedActionResult : ActionResult
    {
        public NotFoundFailedActionResult(string message) : base(message)
        {
        }
    }
}

namespace Sellevia.Automation.Engines.SpecialExecutionTasks
{
    public abstract class SpecialExecutionTask
    {
        protected SpecialExecutionTask(Validator validator)
        {
        }

        public abstract ActionResult Execute(ISpecialExecutionTaskTestAction testAction);
    }
}

namespace Sellevia.Automation.Engines.SpecialExecutionTasks.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SpecialExecutionTaskNameAttribute : Attribute
    {
        public SpecialExecutionTaskNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Sellevia.Automation.Engines.SpecialExecutionTasks.Results
{
    public class ExecutionResult
    {
        private readonly List<FailReason> failReasons = new List<FailReason>();

        public ExecutionResult(ExecutionResultState state, string message, string details)
        {
            State = state;
            Message = message;
            Details = details;
        }

        public ExecutionResultState State { get; }

        public string Message { get; }

        public string Details { get; }

        public FailReason? MyFailReason { get; set; }

        public IReadOnlyList<FailReason> FailReasons => failReasons;

        public void AddFailReason(FailReason failReason)
        {
            failReasons.Add(failReason);
        }
    }
}

namespace Sellevia.Automation.Resources
{
    public interface IResource
    {
    }

    /// <summary>
    /// The resources that the steps of a run share, by name.
    /// </summary>
    public class ResourceManager
    {
        private readonly Dictionary<string, IResource> resources = new Dictionary<string, IResource>();

        public static ResourceManager Instance { get; } = new ResourceManager();

        /// <summary>
        /// Throws when the name is taken already.
        /// </summary>
        public void Add(string name, IResource resource)
        {
            lock (resources)
            {
                resources.Add(name, resource);
            }
        }

        /// <summary>
        /// Takes the resource out only when one of type T stands under the name.
        /// </summary>
        public bool TryRemove<T>(string name, out T resource) where T : IResource
        {
            lock (resources)
            {
                bool found = resources.TryGetValue(name, out IResource value) && value is T;
                resource = found ? (T)value : default;
                return found && resources.Remove(name);
            }
        }
    }
}
