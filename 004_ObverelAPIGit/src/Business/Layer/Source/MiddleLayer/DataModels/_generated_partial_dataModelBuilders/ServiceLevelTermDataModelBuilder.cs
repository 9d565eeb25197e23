using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelTermModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'ServiceLevelTerm' data models.
    /// </summary>
    public class ServiceLevelTermDataModelBuilder : DataModelBuilderBase<ReadServiceLevelTermDTO, ServiceLevelTerm>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceLevelTermDataModelBuilder(IDataModelBuilderDependencyContainer<ServiceLevelTerm> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a ServiceLevelTerm for the purpose of reading one or more serviceLevelTerms.
        /// </summary>
        /// <param name="serviceLevelTermDTO">DTO model of ServiceLevelTerm that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForServiceLevelTermID(ReadServiceLevelTermDTO serviceLevelTermDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(serviceLevelTermDTO, dto => dto.ServiceLevelTermID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadServiceLevelTermDTO>(dto => dto.ServiceLevelTermID));
        }

        /// <summary>
        /// Validates a single serviceLevelTermDTO for different operations.
        /// </summary>
        /// <param name="serviceLevelTermDTO">The data serviceLevelTermDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ServiceLevelTermDTOBase serviceLevelTermDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForServiceLevelTermID(serviceLevelTermDTO as ReadServiceLevelTermDTO, validationResults));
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
