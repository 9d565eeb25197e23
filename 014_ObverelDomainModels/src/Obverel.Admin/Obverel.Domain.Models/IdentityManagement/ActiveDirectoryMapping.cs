/*
 * Immutable base for Active Directory mappings. Its protected constructor validates the raw value
 * and stores all five template values in read-only fields, which are exposed through getters.
 * Subclasses must pass their values through that constructor.
 */
using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Models.IdentityManagement;

public abstract class ActiveDirectoryMapping
{
    private readonly int _templateAdParameterId;
    private readonly int _templateId;
    private readonly MappingType _mappingType;
    private readonly string _templateGroup;
    private readonly string _templateRawValue;

    public int TemplateAdParameterId => _templateAdParameterId;

    public int TemplateId => _templateId;

    public MappingType TemplateMappingType => _mappingType;

    public string TemplateGroup => _templateGroup;

    public string TemplateRawValue => _templateRawValue;

    protected ActiveDirectoryMapping(int templateAdParameterId, int templateId, MappingType templateMappingType,
        string templateGroup, string templateRawValue)
    {
        // Null, empty and whitespace-only raw values, such as "  ", all throw
        // ArgumentNullException; the other arguments are not checked.
        if (String.IsNullOrWhiteSpace(templateRawValue))
        {
            throw new ArgumentNullException(nameof(templateRawValue));
        }

        _templateRawValue = templateRawValue;
        _templateAdParameterId = templateAdParameterId;
        _templateId = templateId;
        _mappingType = templateMappingType;
        _templateGroup = templateGroup;
    }

    public enum MappingType
    {
        /// <summary>
        /// Zero, the value an unset enum holds, maps to Unknown.
        /// </summary>
        Unknown = 0,
        Attribute = 1,
        Department = 2,
        HomePage = 3,
        Location = 4,
        Organization = 5,
        TimeZone = 6,
        UserTemplate = 7
    }
}
