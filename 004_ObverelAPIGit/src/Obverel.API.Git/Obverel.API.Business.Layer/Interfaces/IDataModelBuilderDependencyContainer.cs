/*
 * Supplies a data model builder with its entity repository, the current user execution context and
 * the application license. Unlike the business operations container, this interface is not
 * IDisposable.
 */
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Security;

namespace Obverel.BusinessLogic
{
    public interface IDataModelBuilderDependencyContainer<TEntity>
        where TEntity : Entity
    {
        IRepositoryAsync<TEntity> Repository { get; }

        UserExecutionContext UserExecutionContext { get; }

        IApplicationLicense ApplicationLicense { get; }
    }
}
