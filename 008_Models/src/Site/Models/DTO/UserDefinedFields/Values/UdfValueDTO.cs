using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Values
{
    [SwaggerSchema(Required = [nameof(Iid), nameof(Value)])]
    public class UdfValueDTO<T>
    {
        /// <summary>
        /// Gets the unique identifier associated with the current data object.
        /// </summary>
        [SwaggerSchema("__IID", Nullable = false)]
        public int Iid { get; set; }

        [SwaggerSchema(Nullable = false)]
        public T Value { get; set; } = default!;

    }
}
