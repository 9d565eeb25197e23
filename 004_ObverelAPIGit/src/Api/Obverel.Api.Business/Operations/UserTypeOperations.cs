/*
 * Handles read-only business operations for user types: fetching one by UserTypeID and fetching
 * all of them. Each method builds a QueryDataModelParameters object and hands it to the inherited
 * QueryDataModelWithTracingAsync. That object holds a validation delegate, a query delegate, a
 * failure predicate for the result, and the resource strings, categories and value text used for
 * reporting. The data model builder is taken from the dependency container, and the filter and
 * sort command strings are static and built once per AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Reflection;
using Obverel.API.Data.Models.Models;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Performs business operations for user types.
    /// </summary>
    public class UserTypeOperations :
        BusinessLayerOperations<UserType, ReadUserTypeDTO>, IUserTypeBusinessLayerOperationsAsync
    {
        #region Private data members

        /// <summary>
        /// The trace source to use for all instances of this class and child classes/instances (one per AppDomain).
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(UserTypeOperations).FullName);

        /// <summary>
        /// The UserType data model builder for this operations class instance.
        /// </summary>
        private readonly UserTypeDataModelBuilder _userTypeDataModelBuilder;

        /// <summary>
        /// The Is Disposed flag to detect redundant calls.
        /// </summary>
        [UsedImplicitly]
        private bool _isDisposed;

        #endregion Private data members

        #region Constructors

        /// <summary>
        /// The builder comes from the container. The `as` cast yields null when the container holds
        /// a different builder type.
        /// </summary>
        public UserTypeOperations(
            IBusinessOperationsDependencyContainer<UserType, ReadUserTypeDTO> container)
            : base(container)
        {
            _userTypeDataModelBuilder = container.DataModelBuilder as UserTypeDataModelBuilder;
        }

        #endregion Constructors

        #region IUserTypeBusinessLayerOperationsAsync members

        /// <summary>
        /// Fetches a <see cref="ReadUserTypeDTO"/> for the specified User Type ID.
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <returns></returns>
        public async Task<ReadUserTypeDTO> FetchUserTypeForUserTypeIDAsync(int userTypeID)
        {
            // The explicit cast to UserTypeDTOBase fixes the static type passed to
            // ValidateDataModelAsync. Validation sees only the requested ID, and both failure
            // paths report NotFound with the ID formatted with the invariant culture.
            var p = new QueryDataModelParameters<ReadUserTypeDTO>(
                _traceSource,
                () => _userTypeDataModelBuilder.ValidateDataModelAsync(
                            (UserTypeDTOBase)new ReadUserTypeDTO { UserTypeID = userTypeID }, Globals.ValidationContext.Read),
                ApplicationResourceManager.ResourceString.INVALID_ARGUMENTS_PROVIDED,
                DTOValidationResult.Categories.NotFound,
                () => userTypeID.ToString(CultureInfo.InvariantCulture),
                () => _userTypeDataModelBuilder.FetchAsync(entity => entity.UserTypeID == userTypeID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.INVALID_ARGUMENTS_PROVIDED,
                DTOValidationResult.Categories.NotFound,
                () => userTypeID.ToString(CultureInfo.InvariantCulture),
                "User Type for User Type ID");

            return await QueryDataModelWithTracingAsync(p);
        }

        /// <summary>
        /// No validation delegate is passed (null). Unlike the organization listing, an empty
        /// result counts as a failure as well as a null one, and it is reported with
        /// COLLECTION_NOT_FOUND_FOR and the type name "UserType". Any() enumerates at most the
        /// first element.
        /// </summary>
        public async Task<QueryResultsContainer<ReadUserTypeDTO>> GetAllUserTypesAsync()
        {
            var p = new QueryDataModelParameters<IEnumerable<ReadUserTypeDTO>>(
                _traceSource,
                null,
                ApplicationResourceManager.ResourceString.FILTER_VALUE_NOT_PROVIDED,
                DTOValidationResult.Categories.NotFound,
                () => typeof(UserType).Name,
                () => _userTypeDataModelBuilder.QueryAllAsync(query => query.OrderBy(entity => entity.UserTypeID)),
                queryResult => (queryResult == null || !queryResult.Any()),
                ApplicationResourceManager.ResourceString.COLLECTION_NOT_FOUND_FOR,
                DTOValidationResult.Categories.NotFound,
                () => typeof(UserType).Name,
                "All UserTypes");

            // The results are wrapped with a filter command for UserTypeID > 0 and a sort command
            // naming UserTypeID with no direction. The sort command takes its member name through
            // StaticReflection, so it follows renames.
            return QueryResultsContainer<ReadUserTypeDTO>.CreateForFullResultsQuery(
                        await QueryDataModelWithTracingAsync(p),
                        _filterCommandGetAllUserTypesAsync,
                        _sortCommandGetAllUserTypesAsync);
        }

        #endregion IUserTypeBusinessLayerOperationsAsync members

        #region Private Static Data Members

        /// <summary>
        /// The filter command for the <see cref="GetAllUserTypesAsync"/> method call.
        /// </summary>
        private static readonly string _filterCommandGetAllUserTypesAsync =
            Utilities.GenerateFilterCommand<ReadUserTypeDTO>(d => d.UserTypeID > 0);

        /// <summary>
        /// The sort command for the <see cref="GetAllUserTypesAsync"/> method call.
        /// </summary>
        private static readonly string _sortCommandGetAllUserTypesAsync =
            Utilities.GenerateSortCommand(StaticReflection.GetMemberName<ReadUserTypeDTO>(x => x.UserTypeID), Globals.SortDirection.None);

        #endregion Private Static Data Members

        #region IDisposable Support

        /// <summary>
        /// Nothing owned here is released. The flag is set and the call is passed to the base
        /// implementation on every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _isDisposed = true;
            base.Dispose(disposing);
        }

        #endregion IDisposable Support
    }
}
