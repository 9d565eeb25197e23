using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'ServiceLevelSeverity' data models.
    /// </summary>
    public class ServiceLevelSeverityDataModelBuilder : DataModelBuilderBase<ReadServiceLevelSeverityDTO, ServiceLevelSeverity>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceLevelSeverityDataModelBuilder(IDataModelBuilderDependencyContainer<ServiceLevelSeverity> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a ServiceLevelSeverity for the purpose of reading one or more serviceLevelSeveritys.
        /// </summary>
        /// <param name="serviceLevelSeverityDTO">DTO model of ServiceLevelSeverity that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForSeverityID(ReadServiceLevelSeverityDTO serviceLevelSeverityDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(serviceLevelSeverityDTO, dto => dto.SeverityID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadServiceLevelSeverityDTO>(dto => dto.SeverityID));
        }

        /// <summary>
        /// Validates a single serviceLevelSeverityDTO for different operations.
        /// </summary>
        /// <param name="serviceLevelSeverityDTO">The data serviceLevelSeverityDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ServiceLevelSeverityDTOBase serviceLevelSeverityDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForSeverityID(serviceLevelSeverityDTO as ReadServiceLevelSeverityDTO, validationResults));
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
