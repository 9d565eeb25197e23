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
        ModifiedBy,
    }
}
