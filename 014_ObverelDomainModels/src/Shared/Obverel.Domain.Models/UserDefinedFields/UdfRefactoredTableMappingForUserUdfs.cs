/*
 * Maps user user-defined field ids 1–7 (three text, one date, three list) to the tables that hold
 * list options. Only List1–List3 (ids 5–7) have entries, in a read-only dictionary built once. The
 * int constants repeat the enum values.
 */
using System.Collections.Generic;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

public static class UserUdfMapping
{
    public enum UdfId
    {
        Text1 = 1,
        Text2 = 2,
        Text3 = 3,
        Date1 = 4,
        List1 = 5,
        List2 = 6,
        List3 = 7
    }

    /// <summary>
    /// The const ints can be used where constant expressions are required, such as switch case
    /// labels, without casting the enum each time.
    /// </summary>
    public const int Text1Id = (int)UdfId.Text1;
    public const int Text2Id = (int)UdfId.Text2;
    public const int Text3Id = (int)UdfId.Text3;
    public const int Date1Id = (int)UdfId.Date1;
    public const int List1Id = (int)UdfId.List1;
    public const int List2Id = (int)UdfId.List2;
    public const int List3Id = (int)UdfId.List3;

    private static readonly IReadOnlyDictionary<UdfId, UdfListOptionsTableAndFields>
        _udfListOptionTableAndFields = new Dictionary<UdfId, UdfListOptionsTableAndFields>
        {
            { UdfId.List1, new UdfListOptionsTableAndFields { Table = "UsersUDef1", IdField = "UsersUDef1ID", ValueField = "UsersUDef1" } }
            , { UdfId.List2, new UdfListOptionsTableAndFields { Table = "UsersUDef2", IdField = "UsersUDef2ID", ValueField = "UsersUDef2" } }
            , { UdfId.List3, new UdfListOptionsTableAndFields { Table = "UsersUDef3", IdField = "UsersUDef3ID", ValueField = "UsersUDef3" } }
        };

    public static UdfListOptionsTableAndFields GetListOptionTableAndFields(int listItemId)
    {
        // Example: 6 casts to List2 and returns table UsersUDef2. Ids 1–4 or anything outside 5–7
        // throw KeyNotFoundException.
        return _udfListOptionTableAndFields[(UdfId)listItemId];
    }
}
