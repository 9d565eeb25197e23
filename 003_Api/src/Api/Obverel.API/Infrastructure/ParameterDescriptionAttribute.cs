using System;
using Obverel.Resources.Globalization;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// Class which provides information about method parameters through
    /// implementation of the Attribute class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal class ParameterDescriptionAttribute : Attribute
    {
        #region Public Constructors

        /// <summary>
        ///     Constructor method
        /// </summary>
        /// <param name="parameterName">            Name of the parameter of the method annotated with this attribute. </param>
        /// <param name="descriptionIdentifier"> Identifier for the desc resource file</param>
        public ParameterDescriptionAttribute(string parameterName, ApplicationResourceManager.ResourceString descriptionIdentifier)
        {
            ParameterName = parameterName;
            Description = ApplicationResourceManager.GetResourceString(descriptionIdentifier, ApplicationResourceManager.ApplicationResourceDeployment.API);
        }

        #endregion Public Constructors

        #region Public Fields

        /// <summary>
        ///     Description of the parameter
        /// </summary>
        public readonly string Description;
        /// <summary>
        ///     Name of the parameter
        /// </summary>
        public readonly string ParameterName;

        #endregion Public Fields
    }
}
