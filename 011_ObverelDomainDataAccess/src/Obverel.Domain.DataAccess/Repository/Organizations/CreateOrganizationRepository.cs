/*
 * Inserts one organization row and returns the key the database generates for it.
 * CreateOrganization builds a SqlKata insert on the Organizations table and runs the text fields
 * through the legacy encoders. It flattens the user-defined field collection into the fixed
 * columns Udf1 through Udf12. It then compiles the query through the DapperRepository base and
 * runs it with Dapper on the connection held by that base.
 */
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Models.Organization;
using SqlKata;
using Microsoft.Extensions.Logging;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models.UserDefinedFields;
using System;

namespace Obverel.Domain.DataAccess.Repository.Organizations;

/// <summary>
/// The primary-constructor parameters go straight to DapperRepository, which supplies Compile and
/// the _connection used below; this class keeps no state of its own.
/// </summary>
public class CreateOrganizationRepository(IDbConnection connection, ILogger<CreateOrganizationRepository> logger) : DapperRepository(connection, logger), ICreateOrganizationRepository
{
    /// <summary>
    /// initiatingUser is stored as ModifiedBy, and DateCreated takes the application machine's
    /// local clock through DateTime.Now, not UTC.
    /// </summary>
    public async Task<int> CreateOrganization(CreateOrganization organization, string initiatingUser)
    {
        // The anonymous object's property names become the column names, so renaming a property
        // changes the column written. The true argument to AsInsert makes SqlKata append a select
        // of the last inserted id, which the scalar read below depends on. Name and SiteTitle use
        // StringAsHtml, while the other free-text columns and the five text UDFs use
        // StringAsDoubledApostropheHtml. IsInternal and the date and list UDFs (Udf6 to Udf12) are
        // written unencoded. Each UDF slot is looked up by its OrganizationUdfMapping.UdfId value
        // cast to int.
        var query = Compile(new Query("Organizations")
            .AsInsert(new
            {
                Name = StringAsHtml.Encode(organization.Name),
                ContactPerson = StringAsDoubledApostropheHtml.Encode(organization.ContactPerson),
                Address1 = StringAsDoubledApostropheHtml.Encode(organization.Address1),
                Address2 = StringAsDoubledApostropheHtml.Encode(organization.Address2),
                City = StringAsDoubledApostropheHtml.Encode(organization.City),
                State = StringAsDoubledApostropheHtml.Encode(organization.State),
                Zip = StringAsDoubledApostropheHtml.Encode(organization.Zip),
                Phone = StringAsDoubledApostropheHtml.Encode(organization.Phone),
                WebAddress = StringAsDoubledApostropheHtml.Encode(organization.WebAddress),
                EmailDomain = StringAsDoubledApostropheHtml.Encode(organization.EmailDomain),
                Note = StringAsDoubledApostropheHtml.Encode(organization.Note),
                SiteTitle = StringAsHtml.Encode(organization.SiteTitle),
                ReplyToEmailName = StringAsDoubledApostropheHtml.Encode(organization.ReplyToEmailName),
                ReplyToEmailAddress = StringAsDoubledApostropheHtml.Encode(organization.ReplyToEmailAddress),
                Email = StringAsDoubledApostropheHtml.Encode(organization.Email),
                Udf1 = StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text1)),
                Udf2 = StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text2)),
                Udf3 = StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text3)),
                Udf4 = StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text4)),
                Udf5 = StringAsDoubledApostropheHtml.Encode(organization.Udf.GetTextValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Text5)),
                IsInternal = organization.IsInternal,
                ModifiedBy = initiatingUser,
                DateCreated = DateTime.Now,
                // UDF fields
                Udf6 = organization.Udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date1),
                Udf7 = organization.Udf.GetDateValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.Date2),
                Udf8 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List1),
                Udf9 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List2),
                Udf10 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List3),
                Udf11 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List4),
                Udf12 = organization.Udf.GetListValueForDatabaseOperation((int)OrganizationUdfMapping.UdfId.List5),
            }, true));

        // ExecuteScalarAsync<int> reads the first column of the first row returned, which is the
        // generated id from the appended select.
        return await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings);
    }
}
