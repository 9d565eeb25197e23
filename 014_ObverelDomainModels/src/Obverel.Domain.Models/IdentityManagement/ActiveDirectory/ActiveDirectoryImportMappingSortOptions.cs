using System;

namespace Obverel.Domain.Models.IdentityManagement
{
    public enum ActiveDirectoryImportMappingSortOptions
    {
        ADTemplatesID,
        ADGroup,
        Type,
        ObveRelValue,
        ADParametersID,
        DistinguishedName,
        /// <summary>
        /// ModifiedByDescending below shares this value, so the two cannot be told apart.
        /// </summary>
        ModifiedBy,

        // Names the other parts use for this enum.
        ModifiedByDescending = ModifiedBy,
    }
}
