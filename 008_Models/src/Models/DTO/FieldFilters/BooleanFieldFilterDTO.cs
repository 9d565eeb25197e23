using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters
{
    /// <summary>
    /// What type of matching to perform for the field filter
    /// </summary>
    /// <summary>
    ///
    /// | Type | Behavior |
    /// |---|---|
    /// | IsTrue | Will only return objects where the field is true | 
    /// | IsFalse | Will only return objects where the field is false | 
    /// </summary>
    [SwaggerSchema(Description = "\r\n\r\n\r\n\r\n" +
        "| Type | Behavior |\r\n" +
        "|---|---|\r\n" +
        "| IsTrue | Will only return objects where the field is true |\r\n" +
        "| IsFalse | Will only return objects where the field is false |\r\n")]
    public enum BooleanMatchTypeDTO
    {
        // returns objects where the value is true
        IsTrue,

        // returns objects where the value is false
        IsFalse,
    }
}
