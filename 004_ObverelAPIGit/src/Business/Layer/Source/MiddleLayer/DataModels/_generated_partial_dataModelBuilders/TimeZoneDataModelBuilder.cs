using AutoMapper;
using Obverel.API.Data.Models.Models.TimeZoneModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'TimeZone' data models.
    /// </summary>
    public class TimeZoneDataModelBuilder : DataModelBuilderBase<ReadTimeZoneDTO, TimeZone>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeZoneDataModelBuilder(IDataModelBuilderDependencyContainer<TimeZone> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a TimeZone for the purpose of reading one or more timeZones.
        /// </summary>
        /// <param name="timeZoneDTO">DTO model of TimeZone that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForTimeZoneID(ReadTimeZoneDTO timeZoneDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(timeZoneDTO, dto => dto.TimeZoneID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadTimeZoneDTO>(dto => dto.TimeZoneID));
        }

        /// <summary>
        /// Validates a single timeZoneDTO for different operations.
        /// </summary>
        /// <param name="timeZoneDTO">The data timeZoneDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(TimeZoneDTOBase timeZoneDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForTimeZoneID(timeZoneDTO as ReadTimeZoneDTO, validationResults));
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
