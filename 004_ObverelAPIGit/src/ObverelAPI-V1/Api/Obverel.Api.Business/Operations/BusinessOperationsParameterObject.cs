using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.DataModels;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Security;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// An instance of this interface is passed to the constructor of each class that implements the IDataModelOperationsAsync interface, forming a Dependency Container for carrying the 
    /// objects necessary to perform an operation.
    /// NOTE: The abstract base class in BusinessLayerOperations assumes that IBusinessOperationsDependencyContainer is disposable. It will attempt to call the Dispose method of this object when it is disposing, so classes
    /// that implement this interface are required to implement IDisposable
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TDataModel"></typeparam>
    public interface IBusinessOperationsDependencyContainer<TEntity, TDataModel> : System.IDisposable
        where TEntity : Obverel.API.Data.Models.Infrastructure.Entity
        where TDataModel : class
    {
        /// <summary>
        /// Object property composition for the IRepository
        /// </summary>
        /// <value>The repository.</value>
        IRepositoryAsync<TEntity> Repository { get; }
        /// <summary>
        /// Object property composition for IDataModelBuilder.
        /// </summary>
        /// <value>The data model builder.</value>
        IDataModelBuilderAsync<TDataModel, TEntity> DataModelBuilder { get; }

        /// <summary>
        /// Object property composition for the UserExecutionContext.
        /// </summary>
        /// <value>The user execution context.</value>
        UserExecutionContext UserExecutionContext { get; }
        /// <summary>
        /// Gets the application license.
        /// </summary>
        /// <value>The application license.</value>
        IApplicationLicense ApplicationLicense { get; }
        /// <summary>
        /// Gets the user interactor.
        /// </summary>
        /// <value>The user interactor.</value>
        IUserInteractor UserInteractor { get; }

    }

    /// <summary>
    /// An implementation of the IBusinessOperationsDependencyContainer, carries the 
    /// objects necessary to perform an operation
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    /// <typeparam name="TDataModel"></typeparam>
    /// <seealso cref="Obverel.BusinessLogic.IBusinessOperationsDependencyContainer{TEntity,TDataModel}" />
    public class BusinessOperationsDependencyContainer<TEntity, TDataModel> : IBusinessOperationsDependencyContainer<TEntity, TDataModel>, System.IDisposable
                where TEntity : Obverel.API.Data.Models.Infrastructure.Entity
                where TDataModel : class
    {
        private bool _isDisposed;

        public IRepositoryAsync<TEntity> Repository { get; }

        public IDataModelBuilderAsync<TDataModel, TEntity> DataModelBuilder { get; }

        public UserExecutionContext UserExecutionContext { get; }
        public IApplicationLicense ApplicationLicense { get; }
        public IUserInteractor UserInteractor { get; }

        public BusinessOperationsDependencyContainer(IDataModelBuilderAsync<TDataModel, TEntity> dataModelBuilder,
                                                        IRepositoryAsync<TEntity> repository,
                                                        UserExecutionContext userExecutionContext,
                                                        IApplicationLicense applicationLicense,
                                                        IUserInteractor userInteractor)
        {
            Repository = repository;
            DataModelBuilder = dataModelBuilder;
            UserExecutionContext = userExecutionContext;
            ApplicationLicense = applicationLicense;
            UserInteractor = userInteractor;
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            if (disposing)
            {
                ((System.IDisposable)Repository)?.Dispose();
            }
            _isDisposed = true;
        }
    }
}
