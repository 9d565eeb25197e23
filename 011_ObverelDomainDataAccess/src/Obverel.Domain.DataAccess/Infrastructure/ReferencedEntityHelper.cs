using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Infrastructure;

/// <summary>
/// Builds referenced entities from raw values, decoding text with the legacy decoder listed beside
/// each builder. Changing a decoder changes how stored names read back. Every builder returns null
/// unless both id and iid have values, so a row carrying only a name yields no entity. The
/// integer-id overload follows the same rule but never decodes the id.
/// </summary>
public static class ReferencedEntityHelper
{
    // ReferencedUser:        name = HtmlEncoderExcludingApostropheAndIncludingBrackets, id = as-is, iid = as-is
    public static ReferencedEntityStringId? BuildReferencedUser(string? name, string? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode);

    // ReferencedCause:       name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedCause(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedClass:       name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedClass(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedConfigurationItem:       name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedConfigItem(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedIssueType:       name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedIssueType(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedIssueTypeSubTypes:       name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedIssueSubType(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedIssueForm:    name = StringAsDoubledApostropheHtml, id = as-is, iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedIssueForm(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedIssueTemplate:   name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedIssueTemplate(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedLocation:    name = GreaterThanLessThanSymbols, id = GreaterThanLessThanSymbols, iid = as-is
    public static ReferencedEntityStringId? BuildReferencedLocation(string? name, string? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.GreaterThanLessThanSymbols.Decode, LegacyEncoding.GreaterThanLessThanSymbols.Decode);

    // ReferencedOrganization: name = StringAsHtml, id = as-is, iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedOrganization(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsHtml.Decode);

    // ReferencedPriority:    name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedPriority(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedProject:     name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedProject(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedDepartment:      name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedDepartment(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedSeverity:    name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedSeverity(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedServiceLevel: name = StringAsDoubledApostropheHtml, id = as-is, iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedServiceLevel(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedSubStatus:   name = StringAsDoubledApostropheHtml, id = as-is,       iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedSubStatus(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedIssue:     name =  StringAsDoubledApostropheHtml, id = as-is, iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedIssue(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    // ReferencedTaskGroup: name = StringAsDoubledApostropheHtml, id = as-is, iid = as-is
    public static ReferencedEntity<int, int>? BuildReferencedTaskGroup(string? name, int? id, int? iid) =>
        BuildReferencedEntity(name, id, iid, LegacyEncoding.StringAsDoubledApostropheHtml.Decode);

    /// <summary>
    /// String ids: returns null when iid has no value or id is null. Otherwise the name always goes
    /// through nameDecoder. The id goes through idDecoder only when one is passed, which among
    /// these builders happens only for locations. The name has no null check of its own, so only id
    /// and iid decide whether anything is built. Example: user (name "A", id null, iid 5) gives
    /// null; user (name "A", id "x", iid 5) gives an entity with id "x" and iid 5.
    /// </summary>
    private static ReferencedEntityStringId? BuildReferencedEntity(string? name, string? id, int? iid,
        Func<string, string> nameDecoder, Func<string, string>? idDecoder = null) =>
        iid.HasValue && id != null
            ? new ReferencedEntityStringId(nameDecoder(name!), idDecoder == null ? id : idDecoder(id), iid.Value)
            : null;

    // Integer id: only the name is decoded, id = as-is, iid = as-is
    private static ReferencedEntity<int, int>? BuildReferencedEntity(string? name, int? id, int? iid,
        Func<string, string> nameDecoder) =>
        iid.HasValue && id.HasValue
            ? new ReferencedEntity<int, int>(nameDecoder(name!), id.Value, iid.Value)
            : null;
}
