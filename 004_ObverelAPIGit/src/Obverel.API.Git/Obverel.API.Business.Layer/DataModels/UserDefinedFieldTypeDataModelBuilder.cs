/*
 * Checks a read request for a user-defined field type before it is served. ValidateDataModelAsync
 * creates an empty result set. Only for the Read context does it run the private ID check on a
 * worker thread and await it, so the results hold any failure once the task completes. The base
 * class receives the injected container and mapper.
 */
using AutoMapper;
using Obverel.API.Data.Models;
using Obverel.API.Data.Models.Models.UserDefinedFieldModels;
using Obverel.BusinessLogic;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using ObveRel.Common.Interfaces;
using Obverel.Resources.Globalization;
using System;
using System.Threading.Tasks;

using static Obverel.Domain.Common.Globals.Globals;
using static Obverel.Resources.Globalization.ApplicationResourceManager;

namespace Obverel.DataModels
{
    public class UserDefinedFieldTypeDataModelBuilder : DataModelBuilderBase<ReadUserDefinedFieldTypeDTO, UDField>
    {
        public UserDefinedFieldTypeDataModelBuilder(IDataModelBuilderDependencyContainer<UDField> dataModelBuilderDependencyContainer, IMapper mapper) :
            base(dataModelBuilderDependencyContainer, mapper)
        {
        }

        #region Validation methods

        private void ValidateForReadForUserDefinedFieldID(ReadUserDefinedFieldTypeDTO userDefinedFieldTypeDTO, DTOValidationResults validationResults)
        {
            // The predicate accepts only positive IDs, so 7 passes while 0 or -3 fails.
            // InvalidParameter and the member name, taken from a lambda rather than a string
            // literal, are passed along with it.
            ValidateProperty(
                userDefinedFieldTypeDTO,
                dto => dto.UserDefinedFieldID > 0,
                validationResults,
                ResourceString.InvalidParameter,
                StaticReflection.GetMemberName<ReadUserDefinedFieldTypeDTO>(dto => dto.UserDefinedFieldID));
        }

        #endregion Validation methods

        #region Virtual methods

        public async Task<DTOValidationResults> ValidateDataModelAsync(UserDefinedFieldTypeDTOBase userDefinedFieldTypeDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            // Any other context skips the check and returns the empty results.
            if (validationContext == ValidationContext.Read)
            {
                await Task.Run(() =>
                {
                    ValidateForReadForUserDefinedFieldID(userDefinedFieldTypeDTO as ReadUserDefinedFieldTypeDTO, validationResults);
                });
            }

            return validationResults;
        }

        #endregion Virtual methods
    }
}
