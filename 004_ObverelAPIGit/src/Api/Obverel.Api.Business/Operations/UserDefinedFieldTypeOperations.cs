/*
 * Reads user-defined field definitions and adds list values to those of list type. Each public
 * method builds a QueryDataModelParameters bundle for the shared QueryDataModelWithTracingAsync
 * path, which runs the validation step (where one is given) and the fetch through the data-model
 * builder, then tests the result with the predicate and message given. Only after that query
 * returns does the method pass its DTOs to
 * AddReadUserDefinedListValueDTOInstancesToExtensionDataAsync. That method picks out the list-type
 * DTOs, loads all their list rows in one raw SQL query, and appends each row to its owner's
 * ExtensionData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ObveRel.Common;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Obverel.API.Data.Models.Models.UserDefinedFieldModels;

namespace Obverel.BusinessLogic
{
    public class UserDefinedFieldTypeOperations : BusinessLayerOperations<UDField, ReadUserDefinedFieldTypeDTO>,
        IUserDefinedFieldTypeBusinessLayerOperationsAsync
    {
        #region Related Static Fields

        private static readonly TraceSource _traceSource = new TraceSource(typeof(UserDefinedFieldTypeOperations).FullName);

        /// <summary>
        /// Built once per type from the expression d.UserDefinedFieldID &gt; 0 and reused by every
        /// GetAllUserDefinedFieldTypesAsync call as the container's filter description.
        /// </summary>
        private static readonly string _filterCommandGetAllUserDefinedFieldTypesAsync =
            ((Expression<Func<ReadUserDefinedFieldTypeDTO, bool>>) (d => d.UserDefinedFieldID > 0))
            .GenerateFilterCommand();

        /// <summary>
        /// Describes an ascending sort on UserDefinedFieldID, which matches the OrderBy on
        /// UDFieldsID used by the query-all call.
        /// </summary>
        private static readonly string _sortCommandGetAllUserDefinedFieldTypesAsync =
            StaticReflection.GetMemberName<ReadUserDefinedFieldTypeDTO>(x => x.UserDefinedFieldID)
                            .GenerateSortCommand(Globals.SortDirection.Ascending);

        #endregion

        #region Private Fields

        private readonly UserDefinedFieldTypeDataModelBuilder _userDefinedFieldTypeDataModelBuilder;

        #endregion

        #region Constructors

        public UserDefinedFieldTypeOperations(IBusinessOperationsDependencyContainer<UDField, ReadUserDefinedFieldTypeDTO> container) : base(container)
        {
            // The `as` cast gives null when the container's builder is of another type. Both
            // public methods call this field, so the container must supply a
            // UserDefinedFieldTypeDataModelBuilder.
            _userDefinedFieldTypeDataModelBuilder = container.DataModelBuilder as UserDefinedFieldTypeDataModelBuilder;
        }

        #endregion

        #region Private Methods

        #region Methods for Adding Extension Data for List Fields

        #region Appropriately Building the Parameter for the Query

        /// <summary>
        /// {0} is filled with a comma-separated ID list. Null DisplayOrder values sort and read as
        /// 0. Rows come back grouped by UDListID and then in display order, and the lookup and the
        /// extension data keep that order.
        /// </summary>
        private static readonly string _queryTextTemplateForQueryingListValueItemsForListTypeUserDefinedField =
            @"SELECT
                [UDFieldsID] AS [UserDefinedFieldID]
	            ,[DisplayName] AS [UserDefinedListDataDisplayName]
	            ,[UDListID] AS [UserDefinedListDataListID]
	            ,COALESCE([DisplayOrder], 0) AS [UserDefinedListDataDisplayOrder]
            FROM [dbo].[UDListData]
            WHERE 
	            ([UDFieldsID] IN ({0}))
            ORDER BY 
	            [UDListID] ASC, [DisplayOrder] ASC";

        private async Task<ILookup<int, ReadUserDefinedListValueDTO>> QueryForListUserDefinedFieldValuesAsync(
            IEnumerable<ReadUserDefinedFieldTypeDTO> setOfreadUserDefinedFieldTypeDTOThatAreListType)
        {
            // For fields 3, 7 and 12 this gives "3,7,12", so the WHERE clause becomes [UDFieldsID]
            // IN (3,7,12). The IDs are ints, so only digits and commas go into the SQL. An empty
            // set would give IN (), which is why the caller skips the call when no list-type
            // fields are present.
            string allListTypeUserDefinedFieldIDsCommaSeperatedString = string.Join(",",
                setOfreadUserDefinedFieldTypeDTOThatAreListType.Select(x => x.UserDefinedFieldID));

            string queryForUserDefinedValueItemsForListTypeUserDefinedField =
                string.Format(_queryTextTemplateForQueryingListValueItemsForListTypeUserDefinedField,
                    allListTypeUserDefinedFieldIDsCommaSeperatedString);

            var readUserDefinedListValueDTOSetWithListTypeKeys = await Container.Repository.ExecuteSQLQueryAsync<ReadUserDefinedListValueDTO>(
                queryForUserDefinedValueItemsForListTypeUserDefinedField, allListTypeUserDefinedFieldIDsCommaSeperatedString);

            // Grouping by UserDefinedFieldID lets the caller find each field's rows by key, with
            // no second query per field.
            return readUserDefinedListValueDTOSetWithListTypeKeys.ToLookup(x => x.UserDefinedFieldID);
        }

        private async Task AddReadUserDefinedListValueDTOInstancesToExtensionDataForReadUserDefinedFieldTypeDTOSetAsync(
                        ICollection<ReadUserDefinedFieldTypeDTO> setOfreadUserDefinedFieldTypeDTOThatAreListType)
        {
            var listValuesByUserDefinedFieldID =
                await QueryForListUserDefinedFieldValuesAsync(setOfreadUserDefinedFieldTypeDTOThatAreListType);

            foreach (var readUserDefinedFieldTypeDTOWithListTypePropertyDefinitionID in
                setOfreadUserDefinedFieldTypeDTOThatAreListType)
            {
                // Indexing an ILookup with a key it does not hold yields an empty sequence, so a
                // list-type field with no UDListData rows is left with no extension entries.
                foreach (var userDefinedListDataValue in
                    listValuesByUserDefinedFieldID[
                        readUserDefinedFieldTypeDTOWithListTypePropertyDefinitionID.UserDefinedFieldID])
                {
                    // The key is a fixed label plus the row's display name, and the whole
                    // list-value DTO is stored as the value.
                    readUserDefinedFieldTypeDTOWithListTypePropertyDefinitionID.ExtensionData.Add(
                        new CustomKeyValuePairDataElement(
                            "List (Table Driven) User-defined Field Value:  " + userDefinedListDataValue.UserDefinedListDataDisplayName,
                            userDefinedListDataValue));
                }
            }
        }

        #endregion

        #region Methods for Broad and Specific Cases w.r.t UserDefinedFieldTypeID and UserDefinedFieldTypeID.List


        private async Task AddReadUserDefinedListValueDTOInstancesToExtensionDataAsync(
                             IEnumerable<ReadUserDefinedFieldTypeDTO> readUserDefinedFieldTypeDTOSet) 
        {
            // A DTO counts as a list type when its UserDefinedKeyID equals
            // Globals.UserDefinedFieldTypeIDValueForListType. The ToList both fixes the set and
            // gives a Count for the empty check.
            var readUserDefinedFieldTypeDTOListLists = readUserDefinedFieldTypeDTOSet.Where(x =>
                x.UserDefinedKeyID == Globals.UserDefinedFieldTypeIDValueForListType).ToList();

            // When there are no list-type fields, no database query is run.
            if (readUserDefinedFieldTypeDTOListLists.Count != 0)
            {
                await AddReadUserDefinedListValueDTOInstancesToExtensionDataForReadUserDefinedFieldTypeDTOSetAsync(readUserDefinedFieldTypeDTOListLists);
            }
        }

        #endregion

        #endregion

        #endregion

        #region Public Methods

        public async Task<ReadUserDefinedFieldTypeDTO>
        FetchUserDefinedFieldTypeForUserDefinedFieldTypeIDAsync(int userDefinedFieldTypeID)
        {
            // The first lambda validates a stub DTO that carries only the ID, in the Fetch
            // context, before any fetch. The three arguments after it give the message, the
            // category and the ID text for a failed check. The fetch lambda matches on UDFieldsID,
            // and a null result is treated as not found.
            var getUserDefinedFieldTypeByIDInvocationParameters = new QueryDataModelParameters<ReadUserDefinedFieldTypeDTO>(
                _traceSource,
                () => _userDefinedFieldTypeDataModelBuilder.ValidateDataModelAsync(
                                                    new ReadUserDefinedFieldTypeDTO
                                                    { UserDefinedFieldID = userDefinedFieldTypeID },
                                                    Globals.ValidationContext.Fetch),

                ApplicationResourceManager.ResourceString.ErrorDuringEvaluationOfState,
                DTOValidationResult.Categories.OperationsMessage,
                () => userDefinedFieldTypeID.ToString(CultureInfo.InvariantCulture),

                () => _userDefinedFieldTypeDataModelBuilder.FetchAsync(
                                                userDefinedFieldType =>
                                                    userDefinedFieldType.UDFieldsID == userDefinedFieldTypeID),

                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.ErrorDuringEvaluationOfState,
                DTOValidationResult.Categories.OperationsMessage,
                () => userDefinedFieldTypeID.ToString(CultureInfo.InvariantCulture),
                "UserDefinedFieldType for UserDefinedFieldType ID");

            var readUserDefinedFieldDTO = 
                        await QueryDataModelWithTracingAsync(getUserDefinedFieldTypeByIDInvocationParameters);

            // The single fetched DTO is wrapped in an array so that it goes through the same
            // list-value path as the full query.
            await AddReadUserDefinedListValueDTOInstancesToExtensionDataAsync(new[] {readUserDefinedFieldDTO});

            return readUserDefinedFieldDTO;
        }

        public async Task<QueryResultsContainer<ReadUserDefinedFieldTypeDTO>>
        GetAllUserDefinedFieldTypesAsync()
        {
            // The null argument means there is no validation step before the query. Both a null
            // result and an empty result count as a failure and use the NoDataModelsExist message.
            var getAllUserDefinedFieldTypesInvocationParameters = new QueryDataModelParameters<IEnumerable<ReadUserDefinedFieldTypeDTO>>(
                _traceSource,
                null,
                ApplicationResourceManager.ResourceString.ErrorDuringQueryOfAllDataModels,
                DTOValidationResult.Categories.OperationsMessage,
                () => typeof(UDField).Name,

                () => _userDefinedFieldTypeDataModelBuilder.QueryAllAsync(
                                                query => query.OrderBy(x => x.UDFieldsID)),

                queryResult => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.NoDataModelsExist,
                DTOValidationResult.Categories.OperationsMessage,
                () => typeof(UDField).Name,
                "All UserDefinedFieldTypes");

            // The pre-built filter and sort strings are attached to a full-results container, not
            // applied as paging.
            var queryResultsContainer = QueryResultsContainer<ReadUserDefinedFieldTypeDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(getAllUserDefinedFieldTypesInvocationParameters), 
                _filterCommandGetAllUserDefinedFieldTypesAsync, _sortCommandGetAllUserDefinedFieldTypesAsync);

            // Extension data is added to the container's collection after the container is
            // created, so this relies on Collection holding the same DTO instances that the query
            // returned.
            await AddReadUserDefinedListValueDTOInstancesToExtensionDataAsync(queryResultsContainer.Collection);

            return queryResultsContainer;
        }

        #endregion

        #region Dispose Pattern Related

        [UsedImplicitly] private bool _isDisposed;
        protected override void Dispose(bool disposing)
        {
            // The flag is set on the first call only, but base.Dispose runs on every call.
            if (!_isDisposed)
            {
                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
