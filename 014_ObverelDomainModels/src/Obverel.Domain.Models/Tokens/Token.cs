/*
 * Describes a token by its key, category, category key and field name.
 */
namespace Obverel.Domain.Models.Tokens;

public class Token
{
    public string? Key { get; set; }
    public string? Category { get; set; }
    public string? CategoryKey { get; set; }
    public string? FieldName { get; set; }
}
