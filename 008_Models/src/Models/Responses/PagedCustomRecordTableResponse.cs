using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of CustomRecords.</summary>
public class PagedCustomRecordTableResponse : PagedApiResponse<IEnumerable<DTO.CustomRecordTables.CustomRecordsDTO>> { }
