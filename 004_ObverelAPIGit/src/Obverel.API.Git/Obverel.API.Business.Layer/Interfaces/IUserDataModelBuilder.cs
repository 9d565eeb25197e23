/*
 * Declares the user data model builder that converts between User entities and ReadUserDTO
 * objects. It validates for a given context, rebuilds a data model with optional parameters, runs
 * queries, and converts in both directions, singly or in batches. It also offers sorted and
 * filtered reads.
 */
using Obverel.Domain.Common.Validation;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.DataModels.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.DataModels
{
    public interface IUserDataModelBuilder : IDataModelBuilderAsync<ReadUserDTO, User>
    {
        Task<DTOValidationResults> ValidateDataModelAsync(object model, ValidationContext validationContext);

        Task<DTOValidationResults> ValidateDataModelAsync(DTOBase userDTO, ValidationContext validationContext);

        Task<object> RebuildAsync(object dataModel, object rebuildParameters = null);

        Task<IEnumerable<object>> QueryAsync(object queryParameters = null);

        Task<ReadUserDTO> CreateDataModelFromEntityModelAsync(User entityModel, bool canRebuild = false, object rebuildParameters = null);

        /// <summary>
        /// Batch conversion takes flags for rebuilding and for rebuilding concurrently, both off by
        /// default; the rebuild parameters default to null.
        /// </summary>
        Task<IEnumerable<ReadUserDTO>> CreateDataModelsFromEntityModelsAsync(IEnumerable<User> entityModels, bool canRebuild = false, object rebuildParameters = null, bool canRebuildConcurrently = false);

        Task<User> CreateEntityModelFromDataModelAsync(object dataModel, bool canRebuild = false, object rebuildParameters = null);

        /// <summary>
        /// QueryAllAsync takes only a sort, while FetchAsync takes only a filter expression.
        /// </summary>
        Task<IEnumerable<ReadUserDTO>> QueryAllAsync(Func<IQueryable<User>, IOrderedQueryable<User>> orderBy);

        Task<ReadUserDTO> FetchAsync(Expression<Func<User, bool>> filter);
    }
}
