using System;

namespace Obverel.API.Data.Models.Data.Extensions {
    /// <summary>
    /// Names the entity's own primary key property behind its common <c>ID</c> property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEntityIdPropertyNameAttribute : Attribute {
        public CustomEntityIdPropertyNameAttribute(string propertyName) {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
