using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Resources carried inside this assembly: the licensing service's public key (an embedded resource named
/// <c>LicensingServicePublicKey</c>) and the product version. The key is the maker's and does not ship in this
/// repository, so without it every signed licence response fails verification.
/// </summary>
public class EmbeddedResources : IEmbeddedResources
{
    private const string _publicKeyResourceName = "LicensingServicePublicKey";

    public string GetPublicKey()
    {
        var assembly = typeof(EmbeddedResources).Assembly;
        var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(name => name.EndsWith(_publicKeyResourceName, StringComparison.Ordinal));
        if (resourceName is null)
        {
            throw new InvalidOperationException("The licensing service public key is not embedded in this build.");
        }

        using var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)!);
        return reader.ReadToEnd();
    }

    public Version GetObverelVersion() => typeof(EmbeddedResources).Assembly.GetName().Version;
}
