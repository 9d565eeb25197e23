using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Models;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obverel.DataModels.DTOs
{
    /// <summary>
    /// Base Class for all DTOs exposing through the Web API
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class DTOBase
    {

        #region Properties

        /// <summary>
        /// The resource name/identifier in the resource table for the DTO property validation message when a DTO property is not supplied or is null.
        /// </summary>
        protected const string ErrorMessageResourceNameForPropertyIsRequiredError = "EntityPropertyIsNullOrEmpty";

        /// <summary>
        /// The resource name/identifier in the resource table for the DTO property validation message when a DTO property is not valid.
        /// </summary>
        protected const string ErrorMessageResourceNameForPropertyIsInvalidError = "EntityPropertyIsInvalid";

        /// <summary>
        /// The resource name/identifier in the resource table for the DTO property validation message when a DTO property is out of range.
        /// </summary>
        protected const string ErrorMessageResourceNameForPropertyIsOutOfRangeError = "EntityPropertyLengthIsInvalid";

        /// <summary>
        /// The resource name/identifier in the resource table for the DTO property validation message when a DTO property exceeds the boundaries.
        /// </summary>
        protected const string ErrorMessageResourceNameForPropertyExceedsMaxLength = "EntityPropertyLengthIsInvalid";

        #endregion

    }
}
