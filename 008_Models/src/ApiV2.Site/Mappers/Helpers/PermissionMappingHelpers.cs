using Obverel.ApiV2.Site.Models.DTO;
using Obverel.Domain.Models.Permissions;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

/// <summary>
/// Maps the list of permissions of the API to the permission bits of the business layer and back (both use the same bits).
/// </summary>
public static class PermissionMappingHelpers
{
    public static Permission MapPermissionsFromDTOToDomain(IEnumerable<PermissionsDTO> permissions) =>
        (Permission)(permissions ?? []).Aggregate(0L, (bits, permission) => bits | (long)permission);

    public static IEnumerable<PermissionsDTO> MapPermissionsFromDomainToDTO(Permission permission) =>
        Enum.GetValues<PermissionsDTO>().Where(p => p != 0 && ((long)permission & (long)p) == (long)p).ToList();
}
