/*
 * Multi-select UDF value whose Value is a collection of referenced entity ids.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class ListMultiSelectUdfDTO:BaseUdfDTO<IEnumerable<ReferencedEntityIntIdDTO>> { }
