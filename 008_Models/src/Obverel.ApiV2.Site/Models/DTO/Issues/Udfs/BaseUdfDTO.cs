/*
 * Generic UDF value shared by each field kind: two identifiers and a name, with T holding the
 * typed value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class BaseUdfDTO<T>
{
    public int UdfId { get; set; }
    public int UdfIid { get; set; }
    public string Name { get; set; }
    public T Value { get; set; }
}
