/*
 * Turns an organization patch request into a dictionary from database column name to value for an
 * update. Each step pairs a patch path with a column and, for text, a legacy encoding. The mapping
 * is one chain over a single dictionary that ends by adding the modifying user.
 */
using System.Collections.Generic;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.DataAccess.QueryBuilder.Organizations;

internal static class OrganizationQueryBuilder
{
    /// <summary>
    /// Column names and patch paths do not always match: the WebAddress path writes webAddress,
    /// EmailDomain writes IemEmailDomain, IsInternal writes InternalIssues, Email writes OrgEmail,
    /// and the ReplyToEmail paths write the EmailFrom columns. initiatingUserId is used only by
    /// AddModifiedBy at the end of the chain.
    /// </summary>
    public static IDictionary<string, object?> GetOrganizationColumnsToUpdate(
        IPatch request,
        string? initiatingUserId)
    {
        var dictionary = new Dictionary<string, object?>();

        // Name and SiteTitle use StringAsHtml, while the other text fields use
        // StringAsDoubledApostropheHtml. SiteTitle is named by literal strings rather than nameof,
        // so renaming a model member will not change it. The user-defined fields sit under /Udf
        // with numeric segments, where an interpolated {1} simply yields 1. Slots 1 to 5 are the
        // text columns OrgUDef1 to OrgUDef5, slots 6 and 7 are the dates OrgUDefDate1 and
        // OrgUDefDate2, and slots 8 to 12 are the integers OrgUDefId1 to OrgUDefId5. For example,
        // /Udf/10 maps to OrgUDefId3.
        return dictionary
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrganizationName), $"/{nameof(UpdateOrganizationFields.Name)}", LegacyEncoding.StringAsHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgContactPerson), $"/{nameof(UpdateOrganizationFields.ContactPerson)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.Address1), $"/{nameof(UpdateOrganizationFields.Address1)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.Address2), $"/{nameof(UpdateOrganizationFields.Address2)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, "SiteTitle", "/SiteTitle", LegacyEncoding.StringAsHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.City), $"/{nameof(UpdateOrganizationFields.City)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.State), $"/{nameof(UpdateOrganizationFields.State)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.Zip), $"/{nameof(UpdateOrganizationFields.Zip)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.Phone), $"/{nameof(UpdateOrganizationFields.Phone)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, "webAddress", $"/{nameof(UpdateOrganizationFields.WebAddress)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, "IemEmailDomain", $"/{nameof(UpdateOrganizationFields.EmailDomain)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddBoolColumn(request, nameof(UpdateOrganizationFields.InternalIssues), $"/{nameof(UpdateOrganizationFields.IsInternal)}")
            .AddStringColumn(request, nameof(UpdateOrganizationFields.Note), $"/{nameof(UpdateOrganizationFields.Note)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.EmailFromName), $"/{nameof(UpdateOrganizationFields.ReplyToEmailName)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.EmailFromAddress), $"/{nameof(UpdateOrganizationFields.ReplyToEmailAddress)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgEmail), $"/{nameof(UpdateOrganizationFields.Email)}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgUDef1), $"/{nameof(UpdateOrganizationFields.Udf)}/{1}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgUDef2), $"/{nameof(UpdateOrganizationFields.Udf)}/{2}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgUDef3), $"/{nameof(UpdateOrganizationFields.Udf)}/{3}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgUDef4), $"/{nameof(UpdateOrganizationFields.Udf)}/{4}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddStringColumn(request, nameof(UpdateOrganizationFields.OrgUDef5), $"/{nameof(UpdateOrganizationFields.Udf)}/{5}", LegacyEncoding.StringAsDoubledApostropheHtml)
            .AddDateColumn(request, nameof(UpdateOrganizationFields.OrgUDefDate1), $"/{nameof(UpdateOrganizationFields.Udf)}/{6}")
            .AddDateColumn(request, nameof(UpdateOrganizationFields.OrgUDefDate2), $"/{nameof(UpdateOrganizationFields.Udf)}/{7}")
            .AddIntColumn(request, nameof(UpdateOrganizationFields.OrgUDefId1), $"/{nameof(UpdateOrganizationFields.Udf)}/{8}")
            .AddIntColumn(request, nameof(UpdateOrganizationFields.OrgUDefId2), $"/{nameof(UpdateOrganizationFields.Udf)}/{9}")
            .AddIntColumn(request, nameof(UpdateOrganizationFields.OrgUDefId3), $"/{nameof(UpdateOrganizationFields.Udf)}/{10}")
            .AddIntColumn(request, nameof(UpdateOrganizationFields.OrgUDefId4), $"/{nameof(UpdateOrganizationFields.Udf)}/{11}")
            .AddIntColumn(request, nameof(UpdateOrganizationFields.OrgUDefId5), $"/{nameof(UpdateOrganizationFields.Udf)}/{12}")
            .AddModifiedBy(initiatingUserId);

    }
}
