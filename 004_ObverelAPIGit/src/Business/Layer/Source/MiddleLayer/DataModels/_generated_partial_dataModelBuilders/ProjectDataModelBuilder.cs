using AutoMapper;
using Obverel.API.Data.Models.Models.ProjectModels;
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
    /// Data model builder for creating,  validating and/or rebuilding 'Project' data models.
    /// </summary>
    public class ProjectDataModelBuilder : DataModelBuilderBase<ReadProjectDTO, Project>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ProjectDataModelBuilder(IDataModelBuilderDependencyContainer<Project> dataModelBuilderDependencyContainer, IMapper mapper) 
            : base(dataModelBuilderDependencyContainer, mapper) 
        {
        }

        /// <summary>
        /// Validates a Project for the purpose of reading one or more projects.
        /// </summary>
        /// <param name="projectDTO">DTO model of Project that is to be read.</param>
        /// <param name="validationResults">Validation results container.</param>
        private void ValidateForReadForProjectID(ReadProjectDTO projectDTO, DTOValidationResults validationResults)
        {
            // first ensure the minimum payload avaiable for reading
           ValidateProperty(projectDTO, dto => dto.ProjectID > 0, validationResults, ApplicationResourceManager.ResourceString.VALUE_IS_INVALID, StaticReflection.GetMemberName<ReadProjectDTO>(dto => dto.ProjectID));
        }

        /// <summary>
        /// Validates a single projectDTO for different operations.
        /// </summary>
        /// <param name="projectDTO">The data projectDTO to verify.</param>
        /// <param name="validationContext">A context value to represent the context for verification, as in create verification, update verification, remove verification, etc...</param>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ProjectDTOBase projectDTO, Globals.ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            switch (validationContext)
            {
                case Globals.ValidationContext.Create:
                    break;

                case Globals.ValidationContext.ReadById:
                    await Task.Run(() => ValidateForReadForProjectID(projectDTO as ReadProjectDTO, validationResults));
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
