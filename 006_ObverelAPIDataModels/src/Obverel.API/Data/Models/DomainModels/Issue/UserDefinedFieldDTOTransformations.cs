using Obverel.Domain.Common.ExtensionMethods;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Obverel.DataModels.DTOs
{
    public static class UserDefinedFieldDTOTransformations
    {
        /// <summary>
        /// Generates one User Defined field XML Element ("UDF") from a User Defined field DTO.
        /// Returns null if the input is null.
        /// <example>
        /// <UDF id='11' value='My Data'></UDF>
        /// </example>
        /// </summary>
        public static XElement GenerateUserDefinedFieldXElement(this UserDefinedFieldDTOBase userDefinedFieldDTO)
        {
            XElement xResult = null;

            if (userDefinedFieldDTO != null)
            {
                // A null Value is written as an empty attribute, because XAttribute rejects a null
                // value.
                xResult = new XElement("UDF",
                    new XAttribute("id", userDefinedFieldDTO.UserDefinedFieldID),
                    new XAttribute("value", userDefinedFieldDTO.Value ?? string.Empty)
                );
            }

            return xResult;
        }

        /// <summary>
        /// Generates Collection of User Defined field XML Element ("UDF") from an IEnumerable of User Defined field DTOs.
        /// <example>
        /// <subjectformcontent>
        /// <UDF id='11' value='My Data'/>
        /// <UDF id='33' value='Other Data'/>
        /// <UDF id='44' value=''/>
        /// </subjectformcontent>
        /// </example>
        /// </summary>
        public static XElement GenerateUserDefinedFieldCollectionXElement(this IEnumerable<UserDefinedFieldDTOBase> userDefinedFieldDTOs, string rootElement)
        {
            // The root element is returned even when no UDF children are added, so callers never
            // get null.
            var customFieldsXElement = new XElement(rootElement);

            userDefinedFieldDTOs.ForEachIfNonEmpty((userDefinedFieldDTO, index) =>
            {
                XElement xCustomField = userDefinedFieldDTO.GenerateUserDefinedFieldXElement();
                // Null entries in the sequence are skipped and produce no UDF element.
                if (xCustomField != null)
                {
                    customFieldsXElement.Add(xCustomField);
                }
            });

            return customFieldsXElement;
        }
    }
}
