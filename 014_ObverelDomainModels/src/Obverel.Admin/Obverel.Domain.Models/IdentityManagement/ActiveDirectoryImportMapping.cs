using System.ComponentModel.DataAnnotations;

namespace Obverel.Domain.Models.IdentityManagement;

public class ActiveDirectoryImportMapping
{
    private string? _distinguishedName;

    /// <summary>
    /// Maps to ADtemplatesID on the tblADtemplates
    /// </summary>
    public int ADTemplatesID { get; set; }

    /// <summary>
    /// Maps to ADGroup on the tblADtemplates
    /// </summary>
    public string ADGroup { get; set; }

    /// <summary>
    /// Maps to Type on the tblADtemplates
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// Maps to ObverelValue on the tblADtemplates
    /// </summary>
    public string ObveRelValue { get; set; }

    /// <summary>
    /// Maps to ADParametersID on the tblADtemplates
    /// </summary>
    public int? ADParametersID { get; set; }

    /// <summary>
    /// Maps to DistinguishedName on the tblADtemplates
    /// </summary>
    public string DistinguishedName
    {
        // Reads never return null: an unset or null value comes back as an empty string.
        get => _distinguishedName ?? string.Empty;
        set => _distinguishedName = value;
    }
}
