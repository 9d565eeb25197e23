using System;
using Obverel.Resources.Globalization;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    ///     Class/Attribute which provides implementation notes regarding an method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodImplementationNotesAttribute : Attribute
    {
        /// <summary>
        ///     Information describing the notes.
        /// </summary>
        public readonly string Notes;

        /// <summary>
        ///     Method implementation notes attribute.
        /// </summary>
        /// <param name="notesIdentifier">  Identifier for the notes resource file .</param>
        public MethodImplementationNotesAttribute(ApplicationResourceManager.ResourceTextFile notesIdentifier)
        {
            Notes = ApplicationResourceManager.GetResourceTextFileContents(notesIdentifier, ApplicationResourceManager.ApplicationResourceDeployment.API);
        }
    }
}
