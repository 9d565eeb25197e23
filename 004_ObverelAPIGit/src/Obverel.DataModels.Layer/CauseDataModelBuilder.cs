/*
 * Validates cause DTOs for a given validation context and returns the failures in a new
 * DTOValidationResults object. Only the Read context runs a check, which requires a positive cause
 * ID; any other context returns an empty result set.
 */
using Obverel.API.Data.Models.Models.CauseModels;
using AutoMapper;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Obverel.DataModels
{
    public class CauseDataModelBuilder : DataModelBuilderBase<ReadCauseDTO, Cause>
    {
        public CauseDataModelBuilder(IDataModelBuilderDependencyContainer<Cause> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper) { }

        private void ValidateForReadForCauseID(ReadCauseDTO causeDTO, DTOValidationResults validationResults)
        {
            // A CauseID of zero or below fails the predicate, so the localized invalid-ID message
            // is recorded under the member name taken from the CauseID expression.
            ValidateProperty<ReadCauseDTO>(causeDTO, dto => dto.CauseID > 0, validationResults, ApplicationResourceManager.ResourceString.InvalidCauseIDErrorMessage, StaticReflection.GetMemberName<ReadCauseDTO>(dto => dto.CauseID));
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync(CauseDTOBase causeDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            switch (validationContext)
            {
                case Globals.ValidationContext.Read:
                    // The check runs through Task.Run and is awaited, so the results are complete
                    // before they are returned.
                    await Task.Run(() => ValidateForReadForCauseID(causeDTO as ReadCauseDTO, validationResults));
                    break;
                default:
                    break;
            }

            return validationResults;
        }
    }
}
