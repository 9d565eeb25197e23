/*
 * Declares access to a public key string and the Obverel Version.
 */
namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IEmbeddedResources
{
    string GetPublicKey();
    Version GetObverelVersion();
}
