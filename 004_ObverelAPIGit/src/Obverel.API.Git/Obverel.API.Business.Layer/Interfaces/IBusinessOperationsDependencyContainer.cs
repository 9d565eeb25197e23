/*
 * Bundles what business operations for one entity need: the current user context, the entity
 * repository, a builder between entity and data model, the license and the user interactor.
 * TEntity must derive from Entity and TDataModel must be a class.
 */
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using System;
using Obverel.DataModels;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Security;

namespace Obverel.BusinessLogic
{
    public interface IBusinessOperationsDependencyContainer<TEntity, TDataModel> : IDisposable
        where TEntity : Entity
        where TDataModel : class
    {
        UserExecutionContext UserExecutionContext { get; }

        IRepositoryAsync<TEntity> Repository { get; }

        IDataModelBuilderAsync<TDataModel, TEntity> DataModelBuilder { get; }

        IApplicationLicense ApplicationLicense { get; }

        IUserInteractor UserInteractor { get; }
    }
}
