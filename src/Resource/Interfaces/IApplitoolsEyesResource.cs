/*
 * Exposes an image-comparison Eyes session as a resource that can be disposed.
 */
using System;
using Sellevia.Automation.Resources;

namespace Sellevia.Automation.SpecialExecutionTasks.Resource.Interfaces
{

    public interface IApplitoolsEyesResource : IResource, IDisposable
    {
        global::Applitools.Images.Eyes Eyes { get; }
    }
}
