namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying CustomRecordsDTO.</summary>
public class SingleCustomRecordTableResponse : ApiResponse<DTO.CustomRecordTables.CustomRecordsDTO> { }
