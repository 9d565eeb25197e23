/*
 * Abstract base holding a user's text, date and list UDF values; the read-only and writable
 * subclasses differ only in their schema annotations.
 */
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users.Udfs
{
    public abstract class UserUdfValuesDTO
    {
        /// <summary>
        /// Each list starts empty, so an object built without setting it still has an empty
        /// sequence.
        /// </summary>
        [SwaggerSchema(Nullable = false)]
        public IEnumerable<TextUdfValueDTO> TextFields { get; set; } = new List<TextUdfValueDTO>();

        [SwaggerSchema(Nullable = false)]
        public IEnumerable<DateUdfValueDTO> DateFields { get; set; } = new List<DateUdfValueDTO>();

        [SwaggerSchema(Nullable = false)]
        public IEnumerable<ListUdfValueDTO> ListFields { get; set; } = new List<ListUdfValueDTO>();
    }
}
