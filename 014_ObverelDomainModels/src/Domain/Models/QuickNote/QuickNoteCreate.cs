/*
 * Input for creating a quick note with a name, snippet and type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Obverel.Domain.Models.QuickNote;

public class QuickNoteCreate
{
    public string Name { get; set; }
    public string Snippet { get; set; }

    /// <summary>
    /// StringEnumConverter makes Newtonsoft.Json read and write Type as the enum member's name
    /// rather than its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public QuickNoteType Type { get; set; }
}
