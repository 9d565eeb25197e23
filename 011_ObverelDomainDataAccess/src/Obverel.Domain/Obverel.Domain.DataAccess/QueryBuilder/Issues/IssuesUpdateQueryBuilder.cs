/*
 * Maps the paths of an issue patch request to issue columns through one fluent chain of Add*Column
 * calls on a fresh dictionary. Each call passes the request, a target column name and a patch
 * path. String columns also pick a legacy encoding, while date, bool and int columns take none.
 * The result is a dictionary from column name to value that drives an issue update.
 */
using System.Collections.Generic;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.QueryBuilder.Issues
{
    /// <summary>
    /// Has no instance members, and its one method is static.
    /// </summary>
    public class IssuesUpdateQueryBuilder
    {
        /// <summary>
        /// Builds a new dictionary on every call from the request alone, so calls share no state.
        /// </summary>
        public static IDictionary<string, object> GetColumnsToUpdate(IPatch request)
        {
            // Each Add*Column extension returns the dictionary, which is what lets the calls
            // chain. Several paths differ from their columns: /Subject feeds IssueDescription,
            // /ShouldSuppressEmailNotifications feeds NoEmail, /ConfigItem feeds CIID, and
            // /CustomRecordField1 to 5 feed SpecFunc1 to 5. The subject uses StringAsHtml, the
            // solution uses None, and the custom fields use StringAsDoubledApostropheHtml.
            return new Dictionary<string, object>()
                .AddStringColumn(request, "IssueDescription", "/Subject", Encoding.LegacyEncoding.StringAsHtml)
                .AddStringColumn(request, "IssueSolution", "/Solution", Encoding.LegacyEncoding.None)
                .AddDateColumn(request, "TargetDate", "/TargetDate")
                .AddDateColumn(request, "RequiredByDate", "/RequiredByDate")
                .AddBoolColumn(request, "NoEmail", "/ShouldSuppressEmailNotifications")
                .AddIntColumn(request, "AssignedToIid", "/AssignedToUser")
                .AddIntColumn(request, "SubmittedByIid", "/SubmittedByUser")
                .AddIntColumn(request, "NextActionedToIid", "/NextActionUser")
                .AddIntColumn(request, "CauseId", "/Cause")
                .AddIntColumn(request, "ClassId", "/Class")
                .AddIntColumn(request, "CIID", "/ConfigItem")
                .AddIntColumn(request, "IssueTypeId", "/IssueType")
                .AddIntColumn(request, "IssueSubTypeId", "/SubType1")
                .AddIntColumn(request, "IssueSubType2Id", "/SubType2")
                .AddIntColumn(request, "IssueSubType3Id", "/SubType3")
                .AddIntColumn(request, "IssueSubType4Id", "/SubType4")
                .AddIntColumn(request, "LocationIid", "/Location")
                .AddIntColumn(request, "OrganizationId", "/Organization")
                .AddIntColumn(request, "PriorityId", "/Priority")
                .AddIntColumn(request, "ProjectId", "/Project")
                .AddIntColumn(request, "RespDeptId", "/ResponsibleDepartment")
                .AddIntColumn(request, "SubstatusId", "/Substatus")
                .AddStringColumn(request, "SpecFunc1", "/CustomRecordField1", Encoding.LegacyEncoding.StringAsDoubledApostropheHtml)
                .AddStringColumn(request, "SpecFunc2", "/CustomRecordField2", Encoding.LegacyEncoding.StringAsDoubledApostropheHtml)
                .AddStringColumn(request, "SpecFunc3", "/CustomRecordField3", Encoding.LegacyEncoding.StringAsDoubledApostropheHtml)
                .AddStringColumn(request, "SpecFunc4", "/CustomRecordField4", Encoding.LegacyEncoding.StringAsDoubledApostropheHtml)
                .AddStringColumn(request, "SpecFunc5", "/CustomRecordField5", Encoding.LegacyEncoding.StringAsDoubledApostropheHtml);
        }
    }
}
