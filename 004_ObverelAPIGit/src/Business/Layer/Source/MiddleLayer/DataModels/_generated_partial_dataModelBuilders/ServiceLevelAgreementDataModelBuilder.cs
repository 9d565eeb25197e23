using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using System.Threading.Tasks;

namespace Obverel.DataModels
{
    /// <summary>
    /// Data model builder for creating,  validating and/or rebuilding 'ServiceLevelAgreement' data models.
    /// </summary>
    public class ServiceLevelAgreementDataModelBuilder : DataModelBuilderBase<ReadServiceLevelAgreementDTO, ServiceLevelAgreement>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceLevelAgreementDataModelBuilder(IDataModelBuilderDependencyContainer<ServiceLevelAgreement> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a ServiceLevelAgreement for the purpose of reading one or more serviceLevelAgreements.
        /// </summary>
        /// <param name="serviceLevelAgreementDTO">DTO model of ServiceLevelAgreement that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForServiceLevelAgreementID(ReadServiceLevelAgreementDTO serviceLevelAgreementDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(serviceLevelAgreementDTO, dto => dto.ServiceLevelAgreementID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadServiceLevelAgreementDTO>(dto => dto.ServiceLevelAgreementID));
        }

        /// <summary>
        /// Validates a single serviceLevelAgreementDTO for different operations.
        /// </summary>
        /// <param name="serviceLevelAgreementDTO">The data serviceLevelAgreementDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ServiceLevelAgreementDTOBase serviceLevelAgreementDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForServiceLevelAgreementID(serviceLevelAgreementDTO as ReadServiceLevelAgreementDTO, validationResults));
                    break;

                case Globals.ValidationContext.Update:
                    break;

                case Globals.ValidationContext.Remove:
                    break;
            }
            return validationResults;
        }
    }
}
