using System.Reflection;

namespace Obverel.Domain.Models.Permissions;

/// <summary>
/// <see cref="Permission"/> also carries the names other versions use for its bits (and two masks), so
/// <see cref="Enum.GetValues(Type)"/> lists a bit once per name and <see cref="Enum.ToString()"/> may answer with any
/// of its names. These give each permission (each single bit) once, under the name it was declared with
/// first: the name the UserPermissions table and the licensing rules use.
/// </summary>
public static class PermissionNames
{
    private static readonly Dictionary<Permission, string> _firstNames = typeof(Permission)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .GroupBy(f => (Permission)f.GetValue(null)!)
        .Where(g => g.Key != Permission.None && ((long)g.Key & ((long)g.Key - 1)) == 0)
        .ToDictionary(g => g.Key, g => g.First().Name);

    public static IReadOnlyCollection<Permission> Values => _firstNames.Keys;

    /// <summary>
    /// A value not in the table, such as a combination of bits, falls back to Enum.ToString.
    /// </summary>
    public static string GetName(this Permission permission) =>
        _firstNames.TryGetValue(permission, out var name) ? name : permission.ToString();
}
