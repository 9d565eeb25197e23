/*
 * Contract exposing a read-only connection string setting to its consumers.
 */
namespace Obverel.Domain.Common.Interfaces
{
    public interface ISiteConfiguration
    {
        string ConnectionString { get; }
    }
}
