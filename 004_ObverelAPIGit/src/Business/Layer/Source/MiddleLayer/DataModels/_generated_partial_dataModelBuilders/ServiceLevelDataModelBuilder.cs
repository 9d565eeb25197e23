using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'ServiceLevel' data models.
    /// </summary>
    public class ServiceLevelDataModelBuilder : DataModelBuilderBase<ReadServiceLevelDTO, ServiceLevel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceLevelDataModelBuilder(IDataModelBuilderDependencyContainer<ServiceLevel> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a ServiceLevel for the purpose of reading one or more serviceLevels.
        /// </summary>
        /// <param name="serviceLevelDTO">DTO model of ServiceLevel that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForServiceLevelID(ReadServiceLevelDTO serviceLevelDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(serviceLevelDTO, dto => dto.ServiceLevelID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadServiceLevelDTO>(dto => dto.ServiceLevelID));
        }

        /// <summary>
        /// Validates a single serviceLevelDTO for different operations.
        /// </summary>
        /// <param name="serviceLevelDTO">The data serviceLevelDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ServiceLevelDTOBase serviceLevelDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForServiceLevelID(serviceLevelDTO as ReadServiceLevelDTO, validationResults));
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
