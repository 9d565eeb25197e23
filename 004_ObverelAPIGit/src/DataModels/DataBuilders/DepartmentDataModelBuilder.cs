/*
 * Validates department DTOs per validation context on top of the shared department data model
 * builder. Each call collects failures into its own DTOValidationResults. Only the Read context
 * adds a check, which requires a positive DepartmentID.
 */
using AutoMapper;
using Dapper;
using Obverel.API.Data.Models.Models.DepartmentModels;
using Obverel.BusinessLogic;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using System;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.DataModels
{
    public class DepartmentDataModelBuilder : DataModelBuilderBase<ReadDepartmentDTO, Department>
    {
        public DepartmentDataModelBuilder(IDataModelBuilderDependencyContainer<Department> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }

        /// <summary>
        /// Passes when DepartmentID is above zero, so 0 or -3 fail and 7 passes; a failure is
        /// recorded with the localized required-ID message under the property name taken from the
        /// lambda.
        /// </summary>
        private void ValidateForReadForDepartmentID(ReadDepartmentDTO departmentDTO, DTOValidationResults validationResults) =>
            ValidateProperty(departmentDTO, dto => dto.DepartmentID > 0, validationResults, ApplicationResourceManager.ResourceString.error_msg_departmentid_required, StaticReflection.GetMemberName<ReadDepartmentDTO>(dto => dto.DepartmentID));

        public async Task<DTOValidationResults> ValidateDataModelAsync(DepartmentDTOBase departmentDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            // Contexts other than Read match no case, so the returned results hold no entries.
            switch (validationContext)
            {
                case ValidationContext.Read:

                    // The check runs on the thread pool and is awaited, so validationResults is
                    // filled before it is returned.
                    await Task.Run(() =>
                    {
                        ValidateForReadForDepartmentID(departmentDTO as ReadDepartmentDTO, validationResults);
                    });

                    break;
            };

            return validationResults;
        }
    }
}
