/*
 * Reads the ADUserAttributes list of Active Directory properties, each with a label and an
 * ExtProperty flag. Search filters and pages the list, rebuilding each row through Transform.
 * GetAll returns every row unfiltered and unpaged, and skips Transform.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement
{
    public class ActiveDirectoryUserAttributeRepository : DapperRepository, IActiveDirectoryUserAttributeRepository
    {
        public ActiveDirectoryUserAttributeRepository(IDbConnection connection, ILogger<ActiveDirectoryUserAttributeRepository> logger) : base(connection, logger) { }

        public async Task<Paged<ViewActiveDirectoryUserAttribute>> Search(ActiveDirectoryUserAttributeFilter filter) => await _connection.QueryPagedResourceAsync<PagedActiveDirectoryUserAttributes, ViewActiveDirectoryUserAttribute>(
            Compile(GetBaseQuery(filter).AddPaging(filter)),
            Transform
        );

        public async Task<IEnumerable<ViewActiveDirectoryUserAttribute>> GetAll()
        {
            var query = Compile(new Query("ADUserAttributes AS a").Select("a.{ PropertyName, LabelName, ExtProperty }"));
            // No parameters are passed because this query has no bindings. Values come back as
            // stored, without the decoding that Transform applies.
            return await _connection.QueryAsync<ViewActiveDirectoryUserAttribute>(query.Sql);
        }

        private static Query GetBaseQuery(ActiveDirectoryUserAttributeFilter filter) => new Query("ADUserAttributes AS a")
            .Select("a.{ LabelName, PropertyName, ExtProperty }")
            .DefaultStringFilter(filter.LabelName, "a.LabelName")
            .DefaultStringFilter(filter.PropertyName, "a.PropertyName")
            .DefaultBooleanFilter(filter.ExtProperty, "a.ExtProperty");

        private static ViewActiveDirectoryUserAttribute Transform(PagedActiveDirectoryUserAttributes attribute)
        {
            // A blank or whitespace LabelName yields null. Other rows are copied into a fresh view
            // object, so TotalItems is not carried over.
            if (String.IsNullOrWhiteSpace(attribute.LabelName)) return null;

            return new ViewActiveDirectoryUserAttribute()
            {
                LabelName = ((Func<string, string>)StringAsDoubledApostropheHtml.Decode)(attribute.LabelName),
                PropertyName = ((Func<string, string>)StringAsDoubledApostropheHtml.Decode)(attribute.PropertyName),
                ExtProperty = attribute.ExtProperty
            };
        }

        /// <summary>
        /// Exists so that the paged helper can read the TotalItems column alongside each attribute
        /// row.
        /// </summary>
        private class PagedActiveDirectoryUserAttributes : ViewActiveDirectoryUserAttribute, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
