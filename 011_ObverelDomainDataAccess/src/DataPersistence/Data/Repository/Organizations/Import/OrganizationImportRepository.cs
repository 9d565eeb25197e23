/*
 * Inserts a batch of organizations in one database round trip. ImportOrganizations maps each
 * CreateOrganization to a flat OrganizationImportDto through MapToImportDto, serializes the whole
 * set to one JSON array, and sends it as a single parameter to an INSERT ... SELECT that breaks
 * the array into rows with SQL Server's OPENJSON. MapToImportDto also unpacks the optional
 * user-defined field collection into the fixed OrgUDef text, date and list columns. Every row gets
 * the same CreatedBy, which is the initiating user id, and a CreatedDate taken from the server
 * clock.
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Organizations.Import.Interfaces;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using Dapper;
using System.Data;
using System.Text.Json;

namespace Obverel.Domain.DataAccess.Repository.Organizations.Import;

public class OrganizationImportRepository(IDbConnection connection, ILogger<OrganizationImportRepository> logger)
    : DapperRepository(connection, logger), IOrganizationImportRepository
{
    /// <summary>
    /// The property names of this type are the JSON keys read by the OPENJSON WITH clause.
    /// System.Text.Json writes them unchanged by default, and the '$.Name' style paths match
    /// case-sensitively, so renaming a property here without editing the SQL leaves that column
    /// null instead of raising an error.
    /// </summary>
    private class OrganizationImportDto
    {
        public string? Name { get; set; }
        public bool IsInternal { get; set; }
        public string? SiteTitle { get; set; }
        public string? ContactPerson { get; set; }
        public string? Email { get; set; }
        public string? Phone { get; set; }
        public string? Address1 { get; set; }
        public string? Address2 { get; set; }
        public string? City { get; set; }
        public string? State { get; set; }
        public string? Zip { get; set; }
        public string? WebAddress { get; set; }
        public string? EmailDomain { get; set; }
        public string? ReplyToEmailName { get; set; }
        public string? ReplyToEmailAddress { get; set; }
        public string? Note { get; set; }
        public string? OrgUDef1 { get; set; }
        public string? OrgUDef2 { get; set; }
        public string? OrgUDef3 { get; set; }
        public string? OrgUDef4 { get; set; }
        public string? OrgUDef5 { get; set; }
        public DateTime? OrgUDefDate1 { get; set; }
        public DateTime? OrgUDefDate2 { get; set; }
        public int? OrgUDefID1 { get; set; }
        public int? OrgUDefID2 { get; set; }
        public int? OrgUDefID3 { get; set; }
        public int? OrgUDefID4 { get; set; }
        public int? OrgUDefID5 { get; set; }
    }

    public async Task ImportOrganizations(IEnumerable<CreateOrganization> organizationsToImport, string initiatingUserId)
    {
        // A null argument throws at Select. The mapping itself runs lazily while JsonSerializer
        // enumerates it. An empty sequence serializes to [] and inserts no rows.
        var importDtos = organizationsToImport.Select(MapToImportDto);
        var json = JsonSerializer.Serialize(importDtos);

        // The INSERT column list and the SELECT list pair up by position, not by name: Name goes
        // to OrganizationName, IsInternal to InternalIssues, EmailDomain to IemEmailDomain, and
        // ReplyToEmailName and ReplyToEmailAddress go to EmailFromName and EmailFromAddress. A new
        // field must go at the same position in both lists and also be added to the WITH clause.
        const string jsonInsert =
            """
            INSERT INTO Organizations (
                    OrganizationName, InternalIssues, SiteTitle, OrgContactPerson, OrgEmail, Phone, Address1, Address2,
                    City, State, Zip, WebAddress, IemEmailDomain, EmailFromName, EmailFromAddress, Note,
                    OrgUDef1, OrgUDef2, OrgUDef3, OrgUDef4, OrgUDef5,
                    OrgUDefDate1, OrgUDefDate2,
                    OrgUDefID1, OrgUDefID2, OrgUDefID3, OrgUDefID4, OrgUDefID5,
                    CreatedBy, CreatedDate)

            SELECT  Name, IsInternal, SiteTitle, ContactPerson, Email, Phone, Address1, Address2,
                    City, State, Zip, WebAddress, EmailDomain, ReplyToEmailName, ReplyToEmailAddress, Note,
                    OrgUDef1, OrgUDef2, OrgUDef3, OrgUDef4, OrgUDef5,
                    OrgUDefDate1, OrgUDefDate2,
                    OrgUDefID1, OrgUDefID2, OrgUDefID3, OrgUDefID4, OrgUDefID5,
                    @createdBy, GETDATE()

            FROM OPENJSON(@json)
            WITH (
                Name                VARCHAR(100)  '$.Name',
                IsInternal          BIT           '$.IsInternal',
                SiteTitle           VARCHAR(500)  '$.SiteTitle',
                ContactPerson       VARCHAR(50)   '$.ContactPerson',
                Email               VARCHAR(100)  '$.Email',
                Phone               VARCHAR(50)   '$.Phone',
                Address1            VARCHAR(50)   '$.Address1',
                Address2            VARCHAR(50)   '$.Address2',
                City                VARCHAR(50)   '$.City',
                State               VARCHAR(20)   '$.State',
                Zip                 VARCHAR(20)   '$.Zip',
                WebAddress          VARCHAR(1000) '$.WebAddress',
                EmailDomain         VARCHAR(50)   '$.EmailDomain',
                ReplyToEmailName    VARCHAR(50)   '$.ReplyToEmailName',
                ReplyToEmailAddress VARCHAR(50)   '$.ReplyToEmailAddress',
                Note                VARCHAR(1000) '$.Note',
                OrgUDef1            VARCHAR(50)   '$.OrgUDef1',
                OrgUDef2            VARCHAR(50)   '$.OrgUDef2',
                OrgUDef3            VARCHAR(50)   '$.OrgUDef3',
                OrgUDef4            VARCHAR(50)   '$.OrgUDef4',
                OrgUDef5            VARCHAR(50)   '$.OrgUDef5',
                OrgUDefDate1        DATETIME      '$.OrgUDefDate1',
                OrgUDefDate2        DATETIME      '$.OrgUDefDate2',
                OrgUDefID1          INT           '$.OrgUDefID1',
                OrgUDefID2          INT           '$.OrgUDefID2',
                OrgUDefID3          INT           '$.OrgUDefID3',
                OrgUDefID4          INT           '$.OrgUDefID4',
                OrgUDefID5          INT           '$.OrgUDefID5'
            );
            """;

        // The parameters bind by name to @json and @createdBy. The batch is a single INSERT
        // statement, so if it fails, for example on a type conversion, no row from the batch is
        // kept.
        await _connection.ExecuteAsync(jsonInsert, new { json = json, createdBy = initiatingUserId });
    }

    /// <summary>
    /// Copies the plain fields one to one, then fills the twelve user-defined slots from org.Udf,
    /// looking up each slot by the integer value of its OrganizationUdfMapping.UdfId member.
    /// </summary>
    private static OrganizationImportDto MapToImportDto(CreateOrganization org)
    {
        var dto = new OrganizationImportDto
        {
            Name = org.Name,
            IsInternal = org.IsInternal,
            SiteTitle = org.SiteTitle,
            ContactPerson = org.ContactPerson,
            Email = org.Email,
            Phone = org.Phone,
            Address1 = org.Address1,
            Address2 = org.Address2,
            City = org.City,
            State = org.State,
            Zip = org.Zip,
            WebAddress = org.WebAddress,
            EmailDomain = org.EmailDomain,
            ReplyToEmailName = org.ReplyToEmailName,
            ReplyToEmailAddress = org.ReplyToEmailAddress,
            Note = org.Note,
        };

        // Without a UDF collection, every OrgUDef, OrgUDefDate and OrgUDefID property stays null,
        // and OPENJSON reads those as NULL columns.
        if (org.Udf is null)
        {
            return dto;
        }

        // The collection is materialized once because each of the twelve lookups below reads it.
        var udf = org.Udf.ToList();

        // Text slots 1 to 5 fill the VARCHAR(50) columns OrgUDef1 to OrgUDef5.
        dto.OrgUDef1 = udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text1);
        dto.OrgUDef2 = udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text2);
        dto.OrgUDef3 = udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text3);
        dto.OrgUDef4 = udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text4);
        dto.OrgUDef5 = udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text5);
        // Date slots 1 and 2 fill the DATETIME columns. A DateTime serializes as an ISO 8601
        // string, which OPENJSON converts back to DATETIME.
        dto.OrgUDefDate1 = udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date1);
        dto.OrgUDefDate2 = udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date2);
        // List slots 1 to 5 fill the INT columns OrgUDefID1 to OrgUDefID5.
        dto.OrgUDefID1 = udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List1);
        dto.OrgUDefID2 = udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List2);
        dto.OrgUDefID3 = udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List3);
        dto.OrgUDefID4 = udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List4);
        dto.OrgUDefID5 = udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List5);

        return dto;
    }
}
