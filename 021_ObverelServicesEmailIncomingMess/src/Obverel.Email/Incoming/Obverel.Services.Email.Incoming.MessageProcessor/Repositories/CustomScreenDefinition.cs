/*
 * Row shape for one field of a custom screen, as returned by the custom screen stored procedure;
 * Dapper fills these properties from result columns with matching names.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories
{
    public class CustomScreenDefinition
    {
        public int DisplayOrder { get; set; }
        public bool Required { get; set; }
        public bool RequiredOnClose { get; set; }
        public bool CanBeRequired { get; set; }
        public string FieldName { get; set; }
        public string UDFName { get; set; }
        public int? UDFieldsID { get; set; }
        public int? CustomScreenFieldID { get; set; }
    }
}
