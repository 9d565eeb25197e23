namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// Application parameters read through the cache (implemented by CachedParametersRepository).
    /// </summary>
    public interface ICachedParametersRepository : IParametersRepository
    {
    }
}
