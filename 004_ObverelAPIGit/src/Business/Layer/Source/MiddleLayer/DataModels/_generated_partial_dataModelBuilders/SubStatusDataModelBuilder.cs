using AutoMapper;
using Obverel.API.Data.Models.Models.SubStatusModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'SubStatus' data models.
    /// </summary>
    public class SubStatusDataModelBuilder : DataModelBuilderBase<ReadSubStatusDTO, SubStatus>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SubStatusDataModelBuilder(IDataModelBuilderDependencyContainer<SubStatus> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a SubStatus for the purpose of reading one or more subStatuss.
        /// </summary>
        /// <param name="subStatusDTO">DTO model of SubStatus that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForSubStatusID(ReadSubStatusDTO subStatusDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(subStatusDTO, dto => dto.SubStatusID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadSubStatusDTO>(dto => dto.SubStatusID));
        }

        /// <summary>
        /// Validates a single subStatusDTO for different operations.
        /// </summary>
        /// <param name="subStatusDTO">The data subStatusDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(SubStatusDTOBase subStatusDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForSubStatusID(subStatusDTO as ReadSubStatusDTO, validationResults));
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
