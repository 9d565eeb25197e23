using System;
using Obverel.Resources.Globalization;

namespace Obverel.DataModels
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DTOPropertyDescriptionAttribute : Attribute
    {
        /// <summary>
        /// The instance property that exposes the constructor-specified description of the associated property.
        /// </summary>
        public readonly string Description;

        public DTOPropertyDescriptionAttribute(ApplicationResourceManager.ResourceString descriptionIdentifier)
        {
            this.Description = ApplicationResourceManager.GetResourceString(descriptionIdentifier, ApplicationResourceManager.ApplicationResourceDeployment.UserInterface);
        }
    }
}
