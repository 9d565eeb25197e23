// Stand-in for the FileSignatures package (not served): collects the formats an assembly declares.
using System.Reflection;

namespace FileSignatures;

public static class FileFormatLocator
{
    /// <summary>
    /// One instance of every concrete <see cref="FileFormat"/> with a parameterless constructor in
    /// <paramref name="assembly"/>, plus this library's own formats when <paramref name="includeDefaults"/> is set.
    /// </summary>
    public static IEnumerable<FileFormat> GetFormats(Assembly assembly, bool includeDefaults)
    {
        var formats = FromAssembly(assembly);
        if (includeDefaults && assembly != typeof(FileFormat).Assembly)
            formats = formats.Concat(FromAssembly(typeof(FileFormat).Assembly));
        return formats.ToList();
    }

    private static IEnumerable<FileFormat> FromAssembly(Assembly assembly) =>
        assembly.GetTypes()
            .Where(t => typeof(FileFormat).IsAssignableFrom(t) && !t.IsAbstract
                        && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
            .Select(t => (FileFormat)Activator.CreateInstance(t, nonPublic: true));
}
