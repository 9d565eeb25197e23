/*
 * Validates read requests for user types. ValidateDataModelAsync starts a fresh result set and,
 * only in the Read context, awaits a thread-pool task that runs the UserTypeID check against that
 * same object. Other contexts get it back empty. The base class receives the repository container
 * and the mapper.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models;
using Obverel.BusinessLogic;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Validation;
using  Obverel.DataModels.DTOs;
using Obverel.Resources.Globalization;
using System;
using System.Threading.Tasks;

using static Obverel.Domain.Common.Globals.Globals;
using static Obverel.Resources.Globalization.ApplicationResourceManager;

namespace Obverel.DataModels
{
    public class UserTypeDataModelBuilder : DataModelBuilderBase<ReadUserTypeDTO, UserType>
    {
        public UserTypeDataModelBuilder(IDataModelBuilderDependencyContainer<UserType> dataModelBuilderDependencyContainer, IMapper mapper) :
           base(dataModelBuilderDependencyContainer, mapper)
        {
        }

        #region Validation methods

        private void ValidateForReadForUserTypeID(ReadUserTypeDTO userTypeDTO, DTOValidationResults validationResults)
        {
            // UserTypeID must be above zero, so 12 passes and 0 or -1 fails the predicate.
            // InvalidParameter and the lambda-derived member name go to ValidateProperty with the
            // check.
            ValidateProperty(
                userTypeDTO,
                dto => dto.UserTypeID > 0,
                validationResults,
                ResourceString.InvalidParameter,
                StaticReflection.GetMemberName<ReadUserTypeDTO>(dto => dto.UserTypeID));
        }

        #endregion Validation methods

        #region Virtual methods

        public async Task<DTOValidationResults> ValidateDataModelAsync(UserTypeDTOBase userTypeDTO, ValidationContext validationContext)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
            
            if (validationContext == ValidationContext.Read)
            {
                // The check fills validationResults from inside the task, so the await has to
                // finish before the object is returned.
                await Task.Run(() =>
                {
                    ValidateForReadForUserTypeID(userTypeDTO as ReadUserTypeDTO, validationResults);
                });
            }

            return validationResults;
        }

        #endregion Virtual methods
    }
}
