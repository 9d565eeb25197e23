using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.DataModels
{
    /// <summary>
    /// IDataModelBuilderAsync needs to be used with models for which data models are to be created.
    /// <para>It exposes methods for validation, data model creation, rebuilding etc.</para>
    /// </summary>
    /// <typeparam name="TDataModel"></typeparam>
    /// <typeparam name="TEntityModel"></typeparam>
    public interface IDataModelBuilderAsync<TDataModel, TEntityModel>
    {
        /// <summary>
        /// Type safe method to validate a data model.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="validationContext"></param>
        /// <returns cref="DTOValidationResults"></returns>
        Task<DTOValidationResults> ValidateDataModelAsync(object model, ValidationContext validationContext);

        /// <summary>
        /// Type safe method to validate a data model.
        /// </summary>
        /// <param name="userDTO"></param>
        /// <param name="validationContext"></param>
        /// <returns cref="DTOValidationResults"></returns>
        Task<DTOValidationResults> ValidateDataModelAsync(DTOBase userDTO, ValidationContext validationContext);
        /// <summary>
        /// Multiple task support for creating data models from entity models.
        /// <para>This is used by the queries.</para>
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="canRebuild"></param>
        /// <param name="rebuildParameters"></param>
        /// <returns></returns>
        Task<TDataModel> CreateDataModelFromEntityModelAsync(TEntityModel entity, bool canRebuild = false, object rebuildParameters = null);

        /// <summary>
        /// Multiple task support for creating entity model from a data model.
        /// </summary> 
        /// <param name="dataModel"></param>
        /// <param name="canRebuild"></param>
        /// <param name="rebuildParameters"></param>
        /// <returns></returns>
        Task<TEntityModel> CreateEntityModelFromDataModelAsync(object dataModel, bool canRebuild = false, object rebuildParameters = null);

        /// <summary>
        /// Multiple task support to create a list of data models from entity models.
        /// <para> This is needed for queries.
        /// </para>
        /// </summary>
        /// <param name="entityModels"></param>
        /// <param name="canRebuild"></param>
        /// <param name="rebuildParameters"></param>
        /// <param name="canRebuildConcurrently"></param>
        /// <returns></returns>
        Task<IEnumerable<TDataModel>> CreateDataModelsFromEntityModelsAsync(IEnumerable<TEntityModel> entityModels, bool canRebuild = false, object rebuildParameters = null, bool canRebuildConcurrently = false);
        /// <summary>
        /// Type safe multiple task support for rebuilding a data model.
        /// </summary>
        /// <param name="dataModel"></param>
        /// <param name="rebuildParameters"></param>
        /// <returns></returns>
        Task<object> RebuildAsync(object dataModel, object rebuildParameters = null);
        /// <summary>
        /// Multiple task support from queries.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        Task<IEnumerable<object>> QueryAsync(object queryParameters = null);

    }
}
