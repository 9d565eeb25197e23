/*
 * Turns organization and service-contract filter objects into WHERE conditions on a SqlKata query,
 * one condition per filter field, using the Default*Filter extension methods. Organization string
 * values pass through one of the legacy HTML encoders before they are compared. User-defined field
 * filters are then sent to a text, date or list column according to their numeric id. The
 * organization overload ignores the return value of its chain and of the user-defined field step,
 * so its result depends on those extensions changing queryDefinition itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Organization.ServiceContracts;
using SqlKata;
using LegacyEncoding = Obverel.Domain.Encoding.LegacyEncoding;

namespace Obverel.Domain.DataAccess.QueryBuilder
{
    internal static class OrganizationFilterExtensions
    {
        /// <summary>
        /// Filters service contracts by contract id and owning organization id; the columns use the
        /// alias oc, which the caller's query must define.
        /// </summary>
        public static Query AddFilters(this Query queryDefinition, OrganizationServiceContractFilter filter)
        {
            return queryDefinition
                .DefaultIntFilter(filter.Id, "oc.ContractID")
                .DefaultIntFilter(filter.OrganizationId, "oc.OrganizationId");
        }

        /// <summary>
        /// Maps each organization filter field onto an O.* column. Name and SiteTitle use the plain
        /// HTML encoder and the other text fields use the doubled-apostrophe variant. The contact
        /// user number filters on alias cu, which the caller's query must join.
        /// </summary>
        public static Query AddFilters(this Query queryDefinition, OrganizationFilter filter)
        {
            queryDefinition
                .DefaultIntFilter(filter.Id, "O.OrganizationID")
                .DefaultStringFilter(filter.Name, "O.OrganizationName", LegacyEncoding.StringAsHtml.Encode)
                .DefaultBooleanFilter(filter.IsInternal, "O.InternalIssues")
                .DefaultStringFilter(filter.SiteTitle, "O.SiteTitle", LegacyEncoding.StringAsHtml.Encode)
                .DefaultStringFilter(filter.ContactPerson, "O.OrgContactPerson", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Email, "O.OrgEmail", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Phone, "O.Phone", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Address1, "O.Address1", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Address2, "O.Address2", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.City, "O.City", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.State, "O.State", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Zip, "O.Zip", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.WebAddress, "O.WebAddress", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.EmailDomain, "O.IemEmailDomain", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.ReplyToEmailName, "O.EmailFromName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.ReplyToEmailAddress, "O.EmailFromAddress", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultStringFilter(filter.Note, "O.Note", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultIntFilter(filter.ContactUserNumber, "cu.UserNbr")
                .DefaultBooleanFilter(filter.IsInternal, "O.InternalIssues")
                .DefaultDateFilter(filter.ModifiedDate, "O.ModifiedDate")
                .WithModifiedByFilter(filter.ModifiedByUserNumber);

            // User-defined field filters are added after the fixed columns, to the same query
            // instance that is returned.
            AddUdfFilters(filter.Udfs, queryDefinition);

            return queryDefinition;
        }

        /// <summary>
        /// A null filter collection is treated as empty. The id picks the column: 1–5 are text (id
        /// 3 → O.OrgUDef3), 6–7 are dates offset by 5 (id 7 → O.OrgUDefDate2), and 8–12 are lists
        /// offset by 7 (id 8 → O.OrgUDefID1). The three id sets do not overlap, so each filter adds
        /// at most one condition, and ids outside 1–12 add none.
        /// </summary>
        private static void AddUdfFilters(IEnumerable<IOrganizationUdfFilter> filters, Query queryDefinition)
        {
            foreach (var filter in filters ?? Array.Empty<IOrganizationUdfFilter>())
            {

                if (IsUdfFilterText(filter))
                {
                    queryDefinition.DefaultStringFilter(GetStringFilter(filter), $"O.OrgUDef{filter.Id}", LegacyEncoding.StringAsDoubledApostropheHtml.Encode);
                }

                if (IsUdfFilterDate(filter))
                {
                    queryDefinition.DefaultDateFilter(GetDateFilter(filter), $"O.OrgUDefDate{filter.Id - 5}");
                }

                if (IsUdfFilterList(filter))
                {
                    queryDefinition.DefaultIntFilter(GetIntFilter(filter), $"O.OrgUDefID{filter.Id - 7}");
                }
            }
        }

        private static StringFilter GetStringFilter(IOrganizationUdfFilter filter)
        {
            return ConvertFilter<string, StringMatchType, StringFilter>(filter);
        }

        private static DateFilter GetDateFilter(IOrganizationUdfFilter filter)
        {
            return ConvertFilter<DateTime, DateMatchType, DateFilter>(filter);
        }

        private static IntFilter GetIntFilter(IOrganizationUdfFilter filter)
        {
            return ConvertFilter<int, IntMatchType, IntFilter>(filter);
        }

        /// <summary>
        /// Returns the inner Filter only when the UDF filter is a
        /// UdfFilter&lt;List&lt;TFilterType&gt;, TMatchType&gt; whose Filter is a TFilter. In every
        /// other case it returns null, and the caller passes that null straight to the
        /// Default*Filter method.
        /// </summary>
        private static TFilter? ConvertFilter<TFilterType, TMatchType, TFilter>(IOrganizationUdfFilter filter)
            where TMatchType : Enum
            where TFilter : class
        {
            if (filter is UdfFilter<List<TFilterType>, TMatchType> udfFilter && udfFilter.Filter is TFilter realFilter)
            {
                return realFilter;
            }

            return null;
        }

        /// <summary>
        /// Ids 8–12 are the list-valued user-defined fields.
        /// </summary>
        private static bool IsUdfFilterList(IUdfFilter udf)
        {
            return new List<int> { 8, 9, 10, 11, 12 }.Any(listUdf => listUdf == udf.Id);
        }

        /// <summary>
        /// Ids 6 and 7 are the date-valued user-defined fields.
        /// </summary>
        private static bool IsUdfFilterDate(IUdfFilter udf)
        {
            return new List<int> { 6, 7 }.Any(dateUdf => dateUdf == udf.Id);
        }

        /// <summary>
        /// Ids 1–5 are the text-valued user-defined fields.
        /// </summary>
        private static bool IsUdfFilterText(IUdfFilter udf)
        {
            return new List<int> { 1, 2, 3, 4, 5 }.Any(textUdf => textUdf == udf.Id);
        }
    }
}
