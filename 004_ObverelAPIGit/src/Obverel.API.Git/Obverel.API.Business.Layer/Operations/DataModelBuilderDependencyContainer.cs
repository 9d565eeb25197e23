using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Security;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// The dependencies handed to a data model builder: the entity's repository, the executing user and the application license.
    /// </summary>
    public class DataModelBuilderDependencyContainer<TEntity> : IDataModelBuilderDependencyContainer<TEntity>
        where TEntity : Entity
    {
        public DataModelBuilderDependencyContainer(IRepositoryAsync<TEntity> repository, UserExecutionContext userExecutionContext, IApplicationLicense applicationLicense)
        {
            Repository = repository;
            UserExecutionContext = userExecutionContext;
            ApplicationLicense = applicationLicense;
        }

        public IRepositoryAsync<TEntity> Repository { get; }

        public UserExecutionContext UserExecutionContext { get; }

        public IApplicationLicense ApplicationLicense { get; }
    }
}
