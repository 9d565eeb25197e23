/*
 * Validates read DTOs for four issue sub-type entities. Each builder hands its dependency
 * container and AutoMapper mapper to DataModelBuilderBase, then exposes ValidateDataModelAsync,
 * which accepts any IssueSubTypeDTOBase together with a ValidationContext. Only the Read context
 * runs a check: the DTO is cast to that builder's read DTO type, and its identifier must be
 * positive. Every call builds a new DTOValidationResults, so no results are shared between calls.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;
using static Obverel.Resources.Globalization.ApplicationResourceManager;


namespace Obverel.DataModels
{
    /// <summary>
    /// Builder for IssueSubType2 entities read through ReadIssueSubType2DTO; ValidateProperty, used
    /// below, comes from DataModelBuilderBase.
    /// </summary>
    public class IssueSubType2DataModelBuilder : DataModelBuilderBase<ReadIssueSubType2DTO, IssueSubType2>
    {
        public IssueSubType2DataModelBuilder(IDataModelBuilderDependencyContainer<IssueSubType2> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }
        private void ValidateForReadForIssueSubType2ID(ReadIssueSubType2DTO issueSubType2DTO, DTOValidationResults validationResults)
        {
            // The rule is ID > 0, so 0 and -5 fail and 1 passes. A failure is reported under
            // ResourceString.InvalidValidationKey, and the property name comes from an expression
            // rather than a string literal.
            ValidateProperty(issueSubType2DTO, dto => dto.IssueSubType2ID > 0, validationResults, ResourceString.InvalidValidationKey, StaticReflection.GetMemberName((ReadIssueSubType2DTO dto) => dto.IssueSubType2ID));
        }

        /// <summary>
        /// The parameter is typed as the shared base, so callers can pass any sub-type DTO; the
        /// read-specific ID is reached only after the cast below.
        /// </summary>
        public async Task<DTOValidationResults> ValidateDataModelAsync(IssueSubTypeDTOBase issueSubType2DTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            switch (validationContext)
            {
                case ValidationContext.Read:
                    // The as cast yields null when the DTO is another IssueSubTypeDTOBase subtype,
                    // for example a ReadIssueSubType3DTO passed to this builder. The synchronous
                    // check runs on the thread pool and is awaited, so validationResults is filled
                    // in before it is returned.
                    await Task.Run(() => ValidateForReadForIssueSubType2ID(issueSubType2DTO as ReadIssueSubType2DTO, validationResults));
                        break;
                // Any context other than Read adds nothing, so the caller gets back an empty
                // results object.
                default:
                    break;
            }
            return validationResults;
        }
    }
    /// <summary>
    /// Same pattern as IssueSubType2DataModelBuilder, bound to IssueSubType3 and its
    /// IssueSubType3ID.
    /// </summary>
    public class IssueSubType3DataModelBuilder : DataModelBuilderBase<ReadIssueSubType3DTO, IssueSubType3>
    {
        public IssueSubType3DataModelBuilder(IDataModelBuilderDependencyContainer<IssueSubType3> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }
        private void ValidateForReadForIssueSubType3ID(ReadIssueSubType3DTO issueSubType3DTO, DTOValidationResults validationResults)
        {
            // IssueSubType3ID 0 fails the > 0 test, and 12 passes.
            ValidateProperty(issueSubType3DTO, dto => dto.IssueSubType3ID > 0, validationResults, ResourceString.InvalidValidationKey, StaticReflection.GetMemberName((ReadIssueSubType3DTO dto) => dto.IssueSubType3ID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(IssueSubTypeDTOBase issueSubType3DTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            switch (validationContext)
            {
                case ValidationContext.Read:
                    // This builder reads only ReadIssueSubType3DTO; any other subtype becomes null
                    // at this cast.
                    await Task.Run(() => ValidateForReadForIssueSubType3ID(issueSubType3DTO as ReadIssueSubType3DTO, validationResults));
                        break;
                default:
                    break;
            }
            return validationResults;
        }
    }
    /// <summary>
    /// Same pattern again, bound to IssueSubType4 and IssueSubType4ID.
    /// </summary>
    public class IssueSubType4DataModelBuilder : DataModelBuilderBase<ReadIssueSubType4DTO, IssueSubType4>
    {
        public IssueSubType4DataModelBuilder(IDataModelBuilderDependencyContainer<IssueSubType4> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }
        private void ValidateForReadForIssueSubType4ID(ReadIssueSubType4DTO issueSubType4DTO, DTOValidationResults validationResults)
        {
            ValidateProperty(issueSubType4DTO, dto => dto.IssueSubType4ID > 0, validationResults, ResourceString.InvalidValidationKey, StaticReflection.GetMemberName((ReadIssueSubType4DTO dto) => dto.IssueSubType4ID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(IssueSubTypeDTOBase issueSubType4DTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            switch (validationContext)
            {
                case ValidationContext.Read:
                    // A ReadIssueSubType4DTO is required here; any other DTO reaches the check as
                    // null.
                    await Task.Run(() => ValidateForReadForIssueSubType4ID(issueSubType4DTO as ReadIssueSubType4DTO, validationResults));
                        break;
                default:
                    break;
            }
            return validationResults;
        }
    }
    /// <summary>
    /// Builder for the base IssueSubType entity, which is checked on IssueSubTypeID.
    /// </summary>
    public class IssueSubTypeDataModelBuilder : DataModelBuilderBase<ReadIssueSubTypeDTO, IssueSubType>
    {
        public IssueSubTypeDataModelBuilder(IDataModelBuilderDependencyContainer<IssueSubType> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }
        private void ValidateForReadForIssueSubTypeID(ReadIssueSubTypeDTO issueSubTypeDTO, DTOValidationResults validationResults)
        {
            ValidateProperty(issueSubTypeDTO, dto => dto.IssueSubTypeID > 0, validationResults, ResourceString.InvalidValidationKey, StaticReflection.GetMemberName((ReadIssueSubTypeDTO dto) => dto.IssueSubTypeID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(IssueSubTypeDTOBase issueSubTypeDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            switch (validationContext)
            {
                case ValidationContext.Read:
                    // Only a ReadIssueSubTypeDTO survives this cast; other subtypes arrive at the
                    // check as null.
                    await Task.Run(() => ValidateForReadForIssueSubTypeID(issueSubTypeDTO as ReadIssueSubTypeDTO, validationResults));
                        break;
                default:
                    break;
            }
            return validationResults;
        }
    }
}
