namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of a response carrying CustomRecordsDefinitionsDTO.</summary>
public class CustomRecordTableDefinitionsResponse : ApiResponse<DTO.CustomRecordTables.CustomRecordsDefinitionsDTO> { }
