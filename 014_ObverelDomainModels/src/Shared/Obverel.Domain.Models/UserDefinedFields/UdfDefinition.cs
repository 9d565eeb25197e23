/*
 * Defines the user-defined field definition hierarchy that System.Text.Json can handle
 * polymorphically through the attributes on the base class. Also defines a holder for list option
 * table and column names and an equality comparer. The comparer judges definitions only by Id,
 * DisplayName and Type, so it ignores subtype members such as Options or IsPrivate.
 */
using Obverel.Domain.Models.UserDefinedFields.Issue;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

/// <summary>
/// No type discriminators are given, so these attributes let a derived instance serialize with its
/// own members through a base-typed reference.
/// </summary>
[JsonDerivedType(typeof(ListUdfDefinition))]
[JsonDerivedType(typeof(IssueUdfBasicDefinition))]
[JsonDerivedType(typeof(IssueListUdfDefinition))]
[JsonDerivedType(typeof(IssueMultiSelectListUdfDefinition))]
public class UdfDefinition
{

    public int Id { get; set; }

    public string DisplayName { get; set; } = null!;

    /// <summary>
    /// Type is written and read as its number, not its name.
    /// </summary>
    [JsonConverter(typeof(JsonNumberEnumConverter<UdfType>))]
    public UdfType Type { get; set; }
}

public class ListUdfDefinition : UdfDefinition
{
    public IEnumerable<ListUdfOption>? Options { get; set; }
}

public class IssueUdfBasicDefinition : UdfDefinition
{
    public bool IsPrivate { get; set; }
}

/// <summary>
/// Represents a  "list" type that is not "Multi-Select".
/// </summary>
public class IssueListUdfDefinition : IssueUdfBasicDefinition
{
    public IEnumerable<IssueListUdfOption>? Options { get; set; }
}


/// <summary>
/// Represents an instance of a user-defined field that is multi-select enabled(multiple pick lists item sselections).
/// </summary>
public class IssueMultiSelectListUdfDefinition : IssueListUdfDefinition;

/// <summary>
/// Filled from the fixed mapping dictionaries, for example OrganizationsUserDef1 with columns
/// OrgUserDef1ID and OrgUserDef1.
/// </summary>
public class UdfListOptionsTableAndFields
{
    public string Table { get; set; }
    public string IdField { get; set; }
    public string ValueField { get; set; }
}

public class UdfDefinitionComparer : IEqualityComparer<UdfDefinition>
{
    /// <summary>
    /// Two nulls are equal, and a null is never equal to a non-null.
    /// </summary>
    public bool Equals(UdfDefinition? a, UdfDefinition? b)
    {
        if (a == null && b == null)
            return true;

        if (a == null || b == null)
            return false;
        
        return a.Id == b.Id &&
               a.DisplayName == b.DisplayName &&
               a.Type == b.Type;
    }

    /// <summary>
    /// Hashes the same three members that Equals compares, so equal definitions always get equal
    /// hashes. Null hashes to 0.
    /// </summary>
    public int GetHashCode(UdfDefinition udfDefinition)
    {
        if (udfDefinition == null)
            return 0;

        return HashCode.Combine(udfDefinition.Id, udfDefinition.DisplayName, udfDefinition.Type);
    }
}
