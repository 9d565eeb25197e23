/*
 * Declares a disposable contract, bound to an Entity type and a class model type, for producing
 * warning texts from data models.
 */
using Obverel.API.Data.Models.Infrastructure;
using System;
using System.Collections.Generic;

namespace Obverel.BusinessLogic
{
    public interface IDataModelOperationsAsync<TEntity, in TDataModel> : IDisposable
        where TEntity : Entity
        where TDataModel : class
    {
        /// <summary>
        /// The analysed model's type is chosen per call and does not have to match TDataModel.
        /// </summary>
        IEnumerable<string> GenerateDataModelWarningTextSet<TDataModelToAnalyzeForWarnings>(TDataModelToAnalyzeForWarnings dataModel) where TDataModelToAnalyzeForWarnings : class;
    }
}
