/*
 * Adds no members to IssueUdfDefinitionDTO; its schema marks Iid, Name and IsPrivate as required.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions
{
    [SwaggerSchema(Required = ["Iid", "Name", "IsPrivate"])]
    public class IssueYesNoUdfDefinitionDTO : IssueUdfDefinitionDTO
    {

    }
}
