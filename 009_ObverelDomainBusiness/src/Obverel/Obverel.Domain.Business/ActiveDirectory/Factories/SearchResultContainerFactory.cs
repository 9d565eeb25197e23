/*
 * Turns System.DirectoryServices search results for user entries into SearchResultContainer
 * objects. Each conversion reads every text property through
 * AccessedActiveDirectoryPropertyTruncator and converts the binary objectSid to its string form.
 * It derives the primary group SID from the user SID and primaryGroupID, then builds the group
 * list from memberOf plus the primary group DN returned by a caller callback. A second callback
 * resolves the manager, and the street address is split at its first carriage return. Both public
 * entry points run each conversion, callbacks included, under one static lock.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Models;

namespace Obverel.Domain.Business.ActiveDirectory.Factories;

internal static partial class SearchResultContainerFactory
{
    /// <summary>
    /// Returns -1 for null or empty input, and the two extract methods treat that as no line break.
    /// </summary>
    private static int CalculateIndexOfFirstCarriageReturnCharacterInStreetAddress(string? streetAddress)
    {
        if (string.IsNullOrEmpty(streetAddress)) return -1;

        return streetAddress.IndexOf("\r", 0, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Index 0 is handled like -1, so an address that starts with a carriage return is kept whole
    /// as line one.
    /// </summary>
    private static string ExtractStreetAddress1TextPart(string? streetAddress,
                                                        int indexOfFirstCarriageReturnCharacter)
    {
        if (indexOfFirstCarriageReturnCharacter <= 0) return streetAddress;

        return streetAddress.Substring(0, indexOfFirstCarriageReturnCharacter);
    }

    /// <summary>
    /// A CRLF pair is skipped as one unit. For "Main St 1\r\nFloor 2" the CR is at index 9, the
    /// start moves past the LF at index 10, and line two is "Floor 2".
    /// </summary>
    private static string? ExtractStreetAddress2TextPart(string? streetAddress,
                                                         int indexOfFirstCarriageReturnCharacter)
    {
        if (indexOfFirstCarriageReturnCharacter <= 0) return null;

        var startIndex = indexOfFirstCarriageReturnCharacter + 1;
        if (startIndex < streetAddress.Length && streetAddress[startIndex] == '\n') startIndex++;
        return streetAddress.Substring(startIndex);
    }

    /// <summary>
    /// Returns null for a null collection, a null key or a property with no values. For a
    /// multi-valued property, only the first value is returned.
    /// </summary>
    private static string? GetPropertyAsString(this ResultPropertyCollection collection, string? key)
    {
        return collection != null && key != null && collection[key].Count > 0 ? collection[key][0].ToString() : null;
    }

    /// <summary>
    /// Returns null when the first value is not a byte array.
    /// </summary>
    private static byte[]? GetPropertyAsByteArray(this ResultPropertyCollection collection,
                                                  AccessedActiveDirectoryProperties.Computed key)
    {
        return collection[key.ToString()][0] as byte[];
    }

    /// <summary>
    /// Unlike GetPropertyAsString, this returns every value of the property, each converted with
    /// ToString.
    /// </summary>
    private static IEnumerable<string> GetPropertyAsStringList(this ResultPropertyCollection collection,
                                                               AccessedActiveDirectoryProperties.Computed key)
    {
        return collection[key.ToString()].Cast<object>().Select(g => g.ToString());
    }

    /// <summary>
    /// The memberOf values come first, followed by the primary group entries, if any. Duplicates
    /// are not removed.
    /// </summary>
    private static List<string?> GetMemberGroups(this ResultPropertyCollection userEntryProperties,
                                                 IEnumerable<string>? primaryGroup)
    {
        return userEntryProperties.GetPropertyAsStringList(AccessedActiveDirectoryProperties.Computed.MemberOf)
                                  .Concat(primaryGroup)
                                  .ToList();
    }

    /// <summary>
    /// The resolver's result is added even when it is null. Without a SID the list is empty.
    /// </summary>
    private static IEnumerable<string> GetPrimaryGroupAsList(string? primaryGroupSid,
                                                             Func<string, string?> primaryGroupDnResolver)
    {
        if (primaryGroupSid != null)
            return new List<string>
                   {
                       primaryGroupDnResolver(primaryGroupSid)
                   };

        return new List<string>();
    }

    /// <summary>
    /// Shared by ToSearchResultContainer and ToSearchResultContainerSet, and held for one entry's
    /// conversion at a time.
    /// </summary>
    private static readonly object _locker = new object();
    /// <summary>
    /// Called only under _locker. The Manager lookup always finds its key, because the dictionary
    /// has an entry for every Text value, but the value passed to managerResolver may be null. The
    /// same SID bytes feed both the objectSid string and the primary group SID.
    /// </summary>
    private static SearchResultContainer ToSearchResultContainerUnsafe(this ResultPropertyCollection userEntryProperties,
                                                                       Func<string, string?> primaryGroupDnResolver,
                                                                       Func<string, string?> managerResolver,
                                                                       string domain)
    {
        var primaryGroupId = userEntryProperties.GetPropertyAsInt(AccessedActiveDirectoryProperties.Computed.PrimaryGroupId);

        var userSidBytes = userEntryProperties.GetPropertyAsByteArray(AccessedActiveDirectoryProperties.Computed.ObjectSid);

        var primaryGroupSid = GetPrimaryGroupSid(primaryGroupId, userSidBytes);

        var udfPropertyDictionary = GetUdfPropertyDictionary(userEntryProperties);

        var streetAddressTextParts = CalculateStreetAddressTextParts(
            userEntryProperties.GetPropertyAsString(AccessedActiveDirectoryProperties.Text.StreetAddress));

        var objectSidString = new SecurityIdentifier(userSidBytes!, 0).Value;

        return new SearchResultContainer(udfPropertyDictionary, userEntryProperties.GetMemberGroups(
                                              GetPrimaryGroupAsList(primaryGroupSid, primaryGroupDnResolver)),
                                          managerResolver(udfPropertyDictionary[AccessedActiveDirectoryProperties.Text.Manager]),
                                          objectSidString, primaryGroupId,
                                          userEntryProperties.GetPropertyAsInt(
                                              AccessedActiveDirectoryProperties.Computed.UserAccountControl),
                                          streetAddress1: streetAddressTextParts.Item1,
                                          streetAddress2: streetAddressTextParts.Item2,
                                          domain);
    }

    /// <summary>Every text property of the directory entry (the properties that user fields can be mapped from).</summary>
    private static IReadOnlyDictionary<AccessedActiveDirectoryProperties.Text, string> GetUdfPropertyDictionary(ResultPropertyCollection userEntryProperties) =>
        Enum.GetValues<AccessedActiveDirectoryProperties.Text>().ToDictionary(key => key, key => userEntryProperties.GetPropertyAsString(key));

    /// <summary>
    /// The user's last four SID bytes (its final sub-authority) are replaced with BitConverter's
    /// bytes for primaryGroupId, which keeps the domain part. For example, user S-1-5-21-1-2-3-1105
    /// with group id 1200 gives S-1-5-21-1-2-3-1200. Returns null when primaryGroupID was missing
    /// or not an integer.
    /// </summary>
    private static string? GetPrimaryGroupSid(int? primaryGroupId, byte[]? userSidBytes)
    {
        if (primaryGroupId != null)
        {
            var primaryGroupIdBytes =
                BitConverter.GetBytes(primaryGroupId.Value);
            var primaryGroupSidBytes = userSidBytes!.Take(userSidBytes!.Length - primaryGroupIdBytes.Length).ToList();
            primaryGroupSidBytes.AddRange(primaryGroupIdBytes);
            return new SecurityIdentifier(primaryGroupSidBytes.ToArray(), 0).ToString();
        }

        return null;
    }

    /// <summary>
    /// Item1 is the first line, or the whole input when there is no usable break. Item2 is the
    /// remainder, or null. A null input gives (null, null).
    /// </summary>
    public static Tuple<string, string?> CalculateStreetAddressTextParts(string? streetAddress)
    {
        var indexOfFirstCarriageReturnCharacter =
            CalculateIndexOfFirstCarriageReturnCharacterInStreetAddress(streetAddress);

        return Tuple.Create(
            ExtractStreetAddress1TextPart(streetAddress, indexOfFirstCarriageReturnCharacter),
            ExtractStreetAddress2TextPart(streetAddress, indexOfFirstCarriageReturnCharacter));
    }

    /// <summary>
    /// A null collection returns null before any lookup. Otherwise the first value is trimmed by
    /// the truncator for that key.
    /// </summary>
    public static string? GetPropertyAsString(this ResultPropertyCollection collection,
                                              AccessedActiveDirectoryProperties.Text key)
    {
        if (collection == null) return null;

        return AccessedActiveDirectoryPropertyTruncator.TruncateOfType(collection.GetPropertyAsString(key.ToString()),
                                                                       key);
    }

    /// <summary>
    /// Computed properties skip truncation.
    /// </summary>
    public static string? GetPropertyAsString(this ResultPropertyCollection collection,
                                              AccessedActiveDirectoryProperties.Computed key)
    {
        return collection.GetPropertyAsString(key.ToString());
    }

    /// <summary>
    /// Returns null when the property is missing or its first value does not parse as an int.
    /// </summary>
    public static int? GetPropertyAsInt(this ResultPropertyCollection collection,
                                        AccessedActiveDirectoryProperties.Computed key)
    {
        return int.TryParse(collection.GetPropertyAsString(key), out var result) ? result : null;
    }

    /// <summary>
    /// The property collection is read before the lock is taken. Only the conversion and the
    /// callbacks it calls run under the lock.
    /// </summary>
    public static SearchResultContainer ToSearchResultContainer(this SearchResult userEntry,
                                                                Func<string, string?> primaryGroupDnResolver,
                                                                Func<string, string?> managerResolver,
                                                                string domain)
    {
        var properties = userEntry.Properties;
        lock (_locker)
        {
            return properties.ToSearchResultContainerUnsafe(primaryGroupDnResolver, managerResolver, domain);
        }
    }

    /// <summary>
    /// ToList forces every conversion to finish before the method returns. Each entry takes and
    /// releases the lock on its own, so conversions from other threads can run between entries.
    /// </summary>
    public static IReadOnlyCollection<SearchResultContainer> ToSearchResultContainerSet(
        this IEnumerable<SearchResult> searchResults,
        Func<string, string?> primaryGroupDnResolver,
        Func<string, string?> managerResolver,
        string domain)
    {
        return searchResults
              .Select(m =>
                      {
                          lock (_locker)
                          {
                              return m.Properties.ToSearchResultContainerUnsafe(primaryGroupDnResolver,
                                  managerResolver, domain);
                          }
                      })
              .ToList();
    }
}
