/*
 * Maps organization user-defined field ids to the database table and column names that hold the
 * option values of the five list fields. Callers pass a plain int, which
 * GetListOptionTableAndFields casts to UdfId and looks up in a fixed read-only dictionary built
 * once when the type initializes. Only the list ids 8 through 12 have entries.
 */
using System.Collections.Generic;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

public static class OrganizationUdfMapping
{
    /// <summary>
    /// Text fields take 1–5, date fields 6–7 and list fields 8–12, so the numbering here differs
    /// from the user field numbering.
    /// </summary>
    public enum UdfId
    {
        Text1 = 1,
        Text2 = 2,
        Text3 = 3,
        Text4 = 4,
        Text5 = 5,
        Date1 = 6,
        Date2 = 7,
        List1 = 8,
        List2 = 9,
        List3 = 10,
        List4 = 11,
        List5 = 12
    }

    /// <summary>
    /// Keyed only by List1–List5; text and date ids have no entry.
    /// </summary>
    private static readonly IReadOnlyDictionary<UdfId, UdfListOptionsTableAndFields>
        _udfListOptionTableAndFields = new Dictionary<UdfId, UdfListOptionsTableAndFields>()
        {
            { UdfId.List1, new UdfListOptionsTableAndFields() { Table = "OrganizationsUserDef1", IdField = "OrgUserDef1ID", ValueField = "OrgUserDef1" } }
            , { UdfId.List2, new UdfListOptionsTableAndFields() { Table = "OrganizationsUserDef2", IdField = "OrgUserDef2ID", ValueField = "OrgUserDef2" } }
            , { UdfId.List3, new UdfListOptionsTableAndFields() { Table = "OrganizationsUserDef3", IdField = "OrgUserDef3ID", ValueField = "OrgUserDef3" } }
            , { UdfId.List4, new UdfListOptionsTableAndFields() { Table = "OrganizationsUserDef4", IdField = "OrgUserDef4ID", ValueField = "OrgUserDef4" } }
            , { UdfId.List5, new UdfListOptionsTableAndFields() { Table = "OrganizationsUserDef5", IdField = "OrgUserDef5ID", ValueField = "OrgUserDef5" } }
        };
    
    public static UdfListOptionsTableAndFields GetListOptionTableAndFields(int udfListId)
    {
        // The cast accepts any int without checking. An id with no entry, such as 1 (Text1) or 13,
        // makes the indexer throw KeyNotFoundException. Example: 9 casts to List2 and returns
        // table OrganizationsUserDef2 with id column OrgUserDef2ID.
        return _udfListOptionTableAndFields[(UdfId)udfListId];
    }
}
