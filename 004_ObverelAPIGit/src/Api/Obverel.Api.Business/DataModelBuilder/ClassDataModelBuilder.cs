/*
 * Checks that a class data model may be read. The check is that its ClassID is positive, using
 * helpers inherited from the generic data model builder base. ValidateDataModelAsync only adds
 * checks for the Read context; every other context returns an empty results object. The single
 * check runs through Task.Run and is awaited, so the shared DTOValidationResults instance is
 * complete before it is returned.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.BusinessLogic;
using Obverel.Domain.Common.Utilities;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.API.Data.Models.Models.ClassModels;

namespace Obverel.API.BusinessLayer.DataModelBuilder
{
    public class ClassDataModelBuilder : DataModelBuilderBase<ReadClassDTO, Class>
    {
        #region Constructors

        public ClassDataModelBuilder(
            IDataModelBuilderDependencyContainer<Class> dataModelBuilderDependencyContainer, IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
        }

        #endregion Constructors

        #region Validation Methods

        /// <summary>
        /// Validates that the <see cref="ReadClassDTO"/> data model of a <see cref="Class"/> instance is valid to read from 
        /// the data repository.
        /// </summary>
        /// <param name="classDTO"></param>
        /// <param name="validationResults"></param>
        private void ValidateForReadForClassID(
            ReadClassDTO classDTO, DTOValidationResults validationResults)
        {
            // The key must be strictly positive, so ClassID 0 or -3 fails and
            // INVALID_OR_MISSING_KEY is recorded. The member name comes from the lambda through
            // StaticReflection, so renaming ClassID keeps the reported name in step.
            ValidateProperty(classDTO, dto => dto.ClassID > 0, validationResults,
                ApplicationResourceManager.ResourceString.INVALID_OR_MISSING_KEY,
                StaticReflection.GetMemberName<ReadClassDTO>(dto => dto.ClassID));
        }

        /// <summary>
        /// Validates the <see cref="ReadClassDTO"/> data model for the specified validation context.
        /// </summary>
        /// <param name="classDTO"></param>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public async Task<DTOValidationResults> ValidateDataModelAsync(ClassDTOBase classDTO, Globals.ValidationContext validationContext)
        {
            var validationResults = new DTOValidationResults();

            // Create, Modify and any other context skip every check, so callers get back an empty
            // results object for them.
            if (validationContext == Globals.ValidationContext.Read)
            {
                await Task.Run(() =>
                {
                    // The `as` cast gives null when classDTO is another ClassDTOBase subtype. The
                    // awaited task writes into the same validationResults that is returned
                    // afterwards.
                    ValidateForReadForClassID(classDTO as ReadClassDTO, validationResults);
                });
            }

            return validationResults;
        }

        #endregion Validation Methods
    }
}
