/*
 * Validates read DTOs for issue types. IssueTypeDataModelBuilder passes its dependency container
 * and mapper to DataModelBuilderBase. Its ValidateDataModelAsync checks that IssueTypeID is
 * positive in the Read context only, and it returns a new DTOValidationResults on every call.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueTypeModels;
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
    public class IssueTypeDataModelBuilder : DataModelBuilderBase<ReadIssueTypeDTO, IssueType>
    {
        public IssueTypeDataModelBuilder(IDataModelBuilderDependencyContainer<IssueType> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }
        private void ValidateForReadForIssueTypeID(ReadIssueTypeDTO issueTypeDTO, DTOValidationResults validationResults)
        {
            // An IssueTypeID of 0 or -3 fails the > 0 test and is reported under
            // InvalidValidationKey, while 7 passes.
            ValidateProperty(issueTypeDTO, dto => dto.IssueTypeID > 0, validationResults, ResourceString.InvalidValidationKey, StaticReflection.GetMemberName((ReadIssueTypeDTO dto) => dto.IssueTypeID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(IssueTypeDTOBase issueTypeDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            switch (validationContext)
            {
                case ValidationContext.Read:
                    // A DTO derived from IssueTypeDTOBase that is not a ReadIssueTypeDTO reaches
                    // the check as null after the as cast. The task is awaited, so the results are
                    // complete when they are returned.
                    await Task.Run(() => ValidateForReadForIssueTypeID(issueTypeDTO as ReadIssueTypeDTO, validationResults));
                        break;
                // Contexts other than Read leave the results empty.
                default:
                    break;
            }
            return validationResults;
        }
    }
}
