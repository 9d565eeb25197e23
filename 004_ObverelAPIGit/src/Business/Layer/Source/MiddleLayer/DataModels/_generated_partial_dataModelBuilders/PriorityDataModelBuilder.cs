using AutoMapper;
using Obverel.API.Data.Models.Models.PriorityModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'Priority' data models.
    /// </summary>
    public class PriorityDataModelBuilder : DataModelBuilderBase<ReadPriorityDTO, Priority>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PriorityDataModelBuilder(IDataModelBuilderDependencyContainer<Priority> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a Priority for the purpose of reading one or more priorities.
        /// </summary>
        /// <param name="priorityDTO">DTO model of Priority that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForPriorityID(ReadPriorityDTO priorityDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(priorityDTO, dto => dto.PriorityID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadPriorityDTO>(dto => dto.PriorityID));
        }

        /// <summary>
        /// Validates a single priorityDTO for different operations.
        /// </summary>
        /// <param name="priorityDTO">The data priorityDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(PriorityDTOBase priorityDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForPriorityID(priorityDTO as ReadPriorityDTO, validationResults));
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
