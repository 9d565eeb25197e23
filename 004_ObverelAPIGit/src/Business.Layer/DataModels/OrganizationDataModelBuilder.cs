/*
 * Validates organization DTOs for read, create and update requests and gathers every finding into
 * a DTOValidationResults object instead of throwing. ValidateDataModelAsync is the entry point: it
 * picks a path by validation context, and for create and update it first trims and rewrites every
 * string property of the DTO in place, then runs the checks. The create and update paths start
 * from a baseline result set (a null check plus the base class's model validation). They then add
 * name uniqueness, e-mail sender pairing, logo link format and existence checks against five
 * user-defined list repositories. Update also confirms the stored organization exists and that the
 * named user has it as primary organization. The injected repositories live as long as the
 * builder, and the five list repositories are released through Dispose.
 */
using Obverel.API.Data.Models.Models;
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.OrganizationModels;
using Obverel.BusinessLogic;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.DataModels.DTOs;
using Obverel.Resources.Globalization;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Obverel.DataModels
{
    /// <summary>
    /// Relies on DataModelBuilderBase for ValidateProperty, ValidatePropertyAsync,
    /// GenerateValidationResultSetForDataModelValidation and the Organization repository reached
    /// through DataModelBuilderDependencyContainer; the extra repositories below serve the
    /// user-defined list checks and the user check.
    /// </summary>
    public class OrganizationDataModelBuilder :
        DataModelBuilderBase<ReadOrganizationDTO, Organization>,
        IDisposable
    {
        /// <summary>
        /// Repositories for the five user-defined lists; each is queried only when the matching
        /// UserDefinedID on the DTO has a value, and all five are disposed by Dispose(bool).
        /// </summary>
        private readonly IRepositoryAsync<OrganizationsUserDef1> _userDefOneRepository;

        private readonly IRepositoryAsync<OrganizationsUserDef2> _userDefTwoRepository;

        private readonly IRepositoryAsync<OrganizationsUserDef3> _userDefThreeRepository;

        private readonly IRepositoryAsync<OrganizationsUserDef4> _userDefFourRepository;

        private readonly IRepositoryAsync<OrganizationsUserDef5> _userDefFiveRepository;

        /// <summary>
        /// Queried by DoesObverelUserExistAndBelongToOrganizationAsync during update validation.
        /// </summary>
        private readonly IUserRepository _userRepository;

        /// <summary>
        /// Set by Dispose(bool) so later calls skip disposing the list repositories again.
        /// </summary>
        [UsedImplicitly]
        private bool _isDisposed;

        /// <summary>
        /// The dependency container and mapper go to the base class; the remaining repositories are
        /// stored as given, with no null checks.
        /// </summary>
        public OrganizationDataModelBuilder(IDataModelBuilderDependencyContainer<Organization> dataModelBuilderDependencyContainer,
                                            IRepositoryAsync<OrganizationsUserDef1> userDefOneRepository,
                                            IRepositoryAsync<OrganizationsUserDef2> userDefTwoRepository,
                                            IRepositoryAsync<OrganizationsUserDef3> userDefThreeRepository,
                                            IRepositoryAsync<OrganizationsUserDef4> userDefFourRepository,
                                            IRepositoryAsync<OrganizationsUserDef5> userDefFiveRepository,
                                            IUserRepository userRepository,
                                            IMapper mapper)
            : base(dataModelBuilderDependencyContainer, mapper)
        {
            _userDefOneRepository = userDefOneRepository;
            _userDefTwoRepository = userDefTwoRepository;
            _userDefThreeRepository = userDefThreeRepository;
            _userDefFourRepository = userDefFourRepository;
            _userDefFiveRepository = userDefFiveRepository;
            _userRepository = userRepository;
        }

        /// <summary>
        /// Produces the single critical result used when a DTO is missing, with the DTO type name
        /// (for example CreateOrganizationDTO) as the message argument; returns null when the model
        /// is present so the caller can carry on.
        /// </summary>
        private static DTOValidationResult GenerateDTOValidationResultIfDataModelIsNull<TDataModel>(TDataModel dataModelToValidate)
            where TDataModel : class
        {
            return dataModelToValidate == null
                ? new DTOValidationResult(DTOValidationResult.Categories.SpecificProperty, DTOValidationResult.Severities.Critical,
                    ApplicationResourceManager.ResourceString.OrganizationModelNotNull, typeof(TDataModel).Name)
                : null;
        }

        /// <summary>
        /// Builds a predicate matching a user whose Id equals userId and whose PrimaryOrganization
        /// has the given id; as an expression tree it can be handed to a query provider rather than
        /// compiled and run in memory.
        /// </summary>
        private static Expression<Func<User, bool>> GenerateIsOrganizationUsersPrimaryOrganizationFilterExpression(string userId, int organizationId)
        {
            return user => user.Id == userId && user.PrimaryOrganization.Id == organizationId;
        }

        /// <summary>
        /// The validation is passed as a delegate so that it runs, and reads the DTO, only after
        /// the text has been rewritten, which means uniqueness and format checks see the normalized
        /// values.
        /// </summary>
        private static async Task<DTOValidationResults> ValidateOrganizationModelAfterSanitizingTextPropertiesAsync<TOrganizationModel>(TOrganizationModel organizationDto,
                                                                                                                                       Func<Task<DTOValidationResults>> validateOrganizationModelAsyncDelegate)
            where TOrganizationModel : OrganizationDTOBase
        {
            // Trims each string property and doubles every single quote, so " O'Neil " becomes
            // "O''Neil"; null strings stay null through the null-conditional. The caller's DTO
            // keeps these changed values after validation returns.
            organizationDto.ModifyAllPropertiesInObjectOfType<TOrganizationModel, string>(property => property?.Trim().Replace("'", "''"));

            return await validateOrganizationModelAsyncDelegate();
        }

        /// <summary>
        /// Read requests need only a positive id: an OrganizationID of 0 or -3 adds the
        /// must-be-positive result, while 1 passes. This path does no sanitizing and no database
        /// lookup.
        /// </summary>
        private DTOValidationResults ValidateForReadForOrganizationID(ReadOrganizationDTO organizationDTO)
        {
            var dtoValidationResults = new DTOValidationResults();

            ValidateProperty(organizationDTO,
                             dto =>
                             {
                                 return dto.OrganizationID > 0;
                             },
                             dtoValidationResults,
                             ApplicationResourceManager.ResourceString.OrganizationIDMustBePositive,
                             nameof(organizationDTO.OrganizationID));

            return dtoValidationResults;
        }

        private async Task<bool> DoesOrganizationNameExistAsync(string organizationName)
        {
            // Rejects blank names; the uniqueness check confirms the name is not blank before
            // calling this, so the guard is not reached from that path.
            Throw.IfIsNullEmptyOrWhiteSpace(organizationName, $"The {nameof(organizationName)} argument is null, empty, or whitespace.");

            // Matches on equality of OrganizationName; the update path has already decided,
            // ignoring case, whether this lookup is needed at all.
            return await DataModelBuilderDependencyContainer.Repository.ExistsAsync(organization => organization.OrganizationName == organizationName);
        }

        /// <summary>
        /// Starts every create and update result set. A null DTO yields only the critical null
        /// result and returns early, skipping model validation that would need an instance.
        /// </summary>
        private DTOValidationResults GenerateBaselineDTOValidationResultsInstanceForDataModel<TDataModel>(TDataModel dataModelToValidate)
            where TDataModel : class
        {
            var dtoValidationResults = new DTOValidationResults();

            var dataModelNullDTOValidationResult = GenerateDTOValidationResultIfDataModelIsNull(dataModelToValidate);

            if (dataModelNullDTOValidationResult != null)
            {
                dtoValidationResults
                    .ValidationResults
                    .Add(dataModelNullDTOValidationResult);

                return dtoValidationResults;
            }

            // Each result from the base class's model validation becomes a
            // DefaultPropertyValidation error; a null result set is treated as empty, so ForEach
            // never runs on null.
            GenerateValidationResultSetForDataModelValidation(dataModelToValidate)
                .EmptyEnumerableIfNull()
                .ToList()
                .ForEach(validationResult =>
                {
                    dtoValidationResults
                        .ValidationResults
                        .Add(new DTOValidationResult(DTOValidationResult.Categories.DefaultPropertyValidation,
                                                     DTOValidationResult.Severities.Error,
                                                     validationResult));
                });

            return dtoValidationResults;
        }

        /// <summary>
        /// Requires sender name and address to be supplied together. When both are null, no sender
        /// is set and nothing is checked; otherwise each non-empty side requires the other to be
        /// non-empty.
        /// </summary>
        private void ValidateEmailFromProperties<TModel>(TModel organizationModel, DTOValidationResults dtoValidationResults)
            where TModel : OrganizationDTOPropertiesBase
        {
            if (organizationModel == null)
            {
                return;
            }

            if (organizationModel.EmailFromName == null && organizationModel.EmailFromAddress == null)
            {
                return;
            }

            // Captured before either check runs; the two blocks are independent. Name "Support"
            // with a null address adds one error on EmailFromName naming EmailFromAddress, an
            // address with no name fails only the first block, and an empty name with a null
            // address adds nothing.
            var isEmailFromNameNullOrEmpty = string.IsNullOrEmpty(organizationModel.EmailFromName);

            if (!string.IsNullOrEmpty(organizationModel.EmailFromAddress))
            {
                ValidateProperty(organizationModel,
                    dto =>
                    {
                        return organizationModel.EmailFromName?.Length > 0;
                    },
                    dtoValidationResults,
                    ApplicationResourceManager.ResourceString.PropertyFilled,
                    nameof(organizationModel.EmailFromAddress),
                    nameof(organizationModel.EmailFromName));
            }

            if (!isEmailFromNameNullOrEmpty)
            {
                ValidateProperty(organizationModel,
                    dto =>
                    {
                        return organizationModel.EmailFromAddress?.Length > 0;
                    },
                    dtoValidationResults,
                    ApplicationResourceManager.ResourceString.PropertyFilled,
                    nameof(organizationModel.EmailFromName),
                    nameof(organizationModel.EmailFromAddress));
            }
        }

        /// <summary>
        /// Returns an empty result set when the model is null or its name is null or blank, so the
        /// blank-name guard in DoesOrganizationNameExistAsync is never reached from here.
        /// </summary>
        private async Task<DTOValidationResults> ValidateForOrganizationNameUniquenessAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            var dtoValidationResults = new DTOValidationResults();

            if (organizationModel != null &&
                !string.IsNullOrWhiteSpace(organizationModel.OrganizationName))
            {
                // Passes only when no stored organization already has this name; the name itself
                // is the message argument.
                await ValidatePropertyAsync(organizationModel,
                    async dto =>
                    {
                        return !await DoesOrganizationNameExistAsync(dto.OrganizationName);
                    },
                    dtoValidationResults,
                    ApplicationResourceManager.ResourceString.OrganizationNameBeUnique,
                    organizationModel.OrganizationName);
            }

            return dtoValidationResults;
        }

        /// <summary>
        /// Groups the checks shared by create and update DTOs; a null model returns an empty set
        /// because the baseline has already reported it.
        /// </summary>
        private DTOValidationResults ValidateForOrganizationPropertyBase<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            var dtoValidationResults = new DTOValidationResults();

            if (organizationModel != null)
            {
                ValidateEmailFromProperties(organizationModel, dtoValidationResults);

                ValidateProperty(organizationModel,
                                dto =>
                                {
                                    // An empty logo link is allowed; any other value must be a
                                    // well-formed absolute URI, so a relative value such as
                                    // logo.png is rejected.
                                    return string.IsNullOrEmpty(dto.TitleLogoLeftLink) ||
                                           Uri.IsWellFormedUriString(dto.TitleLogoLeftLink, UriKind.Absolute);
                                },
                                dtoValidationResults,
                                ApplicationResourceManager.ResourceString.PropertyValueInvalid,
                                nameof(organizationModel.TitleLogoLeftLink));

                // Same rule for the right-hand logo link, reported under its own property name.
                ValidateProperty(organizationModel,
                                dto =>
                                {
                                    return string.IsNullOrEmpty(dto.TitleLogoRightLink) ||
                                           Uri.IsWellFormedUriString(dto.TitleLogoRightLink, UriKind.Absolute);
                                },
                                dtoValidationResults,
                                ApplicationResourceManager.ResourceString.PropertyValueInvalid,
                                nameof(organizationModel.TitleLogoRightLink));
            }

            return dtoValidationResults;
        }

        /// <summary>
        /// Create path: the baseline comes first, then uniqueness, the shared property checks and
        /// the five list lookups, each handed to Concat on the baseline set in that order. A null
        /// DTO, including one that failed the cast at the entry point, stops after the baseline's
        /// critical result.
        /// </summary>
        private async Task<DTOValidationResults> ValidateForCreateOrganizationAsync(CreateOrganizationDTO createOrganizationDTO)
        {
            var dtoValidationResults = GenerateBaselineDTOValidationResultsInstanceForDataModel(createOrganizationDTO);

            if (createOrganizationDTO != null)
            {
                dtoValidationResults.Concat(await ValidateForOrganizationNameUniquenessAsync(createOrganizationDTO));
                dtoValidationResults.Concat(ValidateForOrganizationPropertyBase(createOrganizationDTO));
                dtoValidationResults.Concat(await ValidateForUserDefinedListsAsync(createOrganizationDTO));
            }

            return dtoValidationResults;
        }

        /// <summary>
        /// Looks up the stored organization by id; it resolves to null when no row matches, which
        /// the update path reports as RecordNotFound.
        /// </summary>
        private Task<Organization> FetchOrganizationForOrganizationIdAsync(int organizationId)
        {
            return DataModelBuilderDependencyContainer.Repository.SingleOrDefaultAsync(organization => organization.OrganizationID == organizationId);
        }

        /// <summary>
        /// Update path: unlike create, it first loads the current record so the name check can
        /// compare against the stored name.
        /// </summary>
        private async Task<DTOValidationResults> ValidateForUpdateOrganizationAsync(UpdateOrganizationDTO updateOrganizationDTO)
        {
            var dtoValidationResults = GenerateBaselineDTOValidationResultsInstanceForDataModel(updateOrganizationDTO);

            if (updateOrganizationDTO != null)
            {
                var currentOrganizationEntity = await FetchOrganizationForOrganizationIdAsync(updateOrganizationDTO.OrganizationID);

                // Reports RecordNotFound with the entity name, the id property name and the id
                // value, for example Organization, OrganizationID, 42.
                ValidateProperty(updateOrganizationDTO,
                                 dto =>
                                 {
                                     return currentOrganizationEntity != null;
                                 },
                                 dtoValidationResults,
                                 ApplicationResourceManager.ResourceString.RecordNotFound,
                                 nameof(Organization),
                                 nameof(updateOrganizationDTO.OrganizationID),
                                 updateOrganizationDTO.OrganizationID.ToString());

                // Uniqueness is checked only for a real rename. For an unchanged name, ExistsAsync
                // would find this same record and fail, and renaming "North Office" to "NORTH
                // OFFICE" counts as unchanged here. The check is also skipped when the record was
                // not found.
                if (!string.IsNullOrWhiteSpace(updateOrganizationDTO.OrganizationName) &&
                    currentOrganizationEntity != null &&
                    string.Compare(updateOrganizationDTO.OrganizationName,
                                   currentOrganizationEntity.OrganizationName,
                                   StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    dtoValidationResults.Concat(await ValidateForOrganizationNameUniquenessAsync(updateOrganizationDTO));
                }

                dtoValidationResults.Concat(ValidateForOrganizationPropertyBase(updateOrganizationDTO));

                dtoValidationResults.Concat(await ValidateForUserDefinedListsAsync(updateOrganizationDTO));

                // Confirms the user named in ObveRelUser exists and has this organization as
                // primary organization; an empty user id passes.
                await ValidatePropertyAsync(updateOrganizationDTO,
                    async dto =>
                    {
                        return await DoesObverelUserExistAndBelongToOrganizationAsync(dto.ObveRelUser,
                                                                                        dto.OrganizationID);
                    },
                    dtoValidationResults,
                    ApplicationResourceManager.ResourceString.RecordNotFound, 
                    nameof(User),
                    nameof(UpdateOrganizationDTO.ObveRelUser),
                    updateOrganizationDTO.ObveRelUser);
            }

            return dtoValidationResults;
        }

        /// <summary>
        /// Returns true for a null or empty id, so an unset user is accepted; otherwise it returns
        /// whether the user query finds any match. The variable is reused to hold that match
        /// result.
        /// </summary>
        private async Task<bool> DoesObverelUserExistAndBelongToOrganizationAsync(string userId, int organizationId)
        {
            var isUserIdNullOrEmpty = string.IsNullOrEmpty(userId);

            if (!isUserIdNullOrEmpty)
            {
               // The filter matches UserId against the single given id and requires
               // PrimaryOrganizationId to equal the organization being updated; the Permission
               // argument is forwarded to the repository's Get as given.
               isUserIdNullOrEmpty = (await _userRepository.Get(new UserFilter()
                {
                    UserId = StringFilter.MatchAny(userId),
                    PrimaryOrganizationId = organizationId,
                }, Permission.CreateNewIssues)).Any();
        }
            return isUserIdNullOrEmpty;
        }

        /// <summary>
        /// Runs the five list checks in order one to five, each with its entity type name, property
        /// name and current value as message arguments. The model must be non-null because these
        /// arguments read its properties before any check runs; both callers ensure this.
        /// </summary>
        private async Task<DTOValidationResults> ValidateForUserDefinedListsAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            var dtoValidationResults = new DTOValidationResults();

            dtoValidationResults.Concat(await ValidateSingleUserDefinedListValueExistsAsync(organizationModel,
                                                                                            DoesUserDefinedListOneValueExistAsync,
                                                                                            $"{typeof(OrganizationsUserDef1).Name}",
                                                                                            $"{nameof(organizationModel.UserDefinedID1)}",
                                                                                            $"{organizationModel.UserDefinedID1}"));

            dtoValidationResults.Concat(await ValidateSingleUserDefinedListValueExistsAsync(organizationModel,
                                                                                            DoesUserDefinedListTwoValueExistAsync,
                                                                                            $"{typeof(OrganizationsUserDef2).Name}",
                                                                                            $"{nameof(organizationModel.UserDefinedID2)}",
                                                                                            $"{organizationModel.UserDefinedID2}"));

            dtoValidationResults.Concat(await ValidateSingleUserDefinedListValueExistsAsync(organizationModel,
                                                                                            DoesUserDefinedListThreeValueExistAsync,
                                                                                            $"{typeof(OrganizationsUserDef3).Name}",
                                                                                            $"{nameof(organizationModel.UserDefinedID3)}",
                                                                                            $"{organizationModel.UserDefinedID3}"));

            dtoValidationResults.Concat(await ValidateSingleUserDefinedListValueExistsAsync(organizationModel,
                                                                                            DoesUserDefinedListFourValueExistAsync,
                                                                                            $"{typeof(OrganizationsUserDef4).Name}",
                                                                                            $"{nameof(organizationModel.UserDefinedID4)}",
                                                                                            $"{organizationModel.UserDefinedID4}"));

            dtoValidationResults.Concat(await ValidateSingleUserDefinedListValueExistsAsync(organizationModel,
                                                                                            DoesUserDefinedListFiveValueExistAsync,
                                                                                            $"{typeof(OrganizationsUserDef5).Name}",
                                                                                            $"{nameof(organizationModel.UserDefinedID5)}",
                                                                                            $"{organizationModel.UserDefinedID5}"));

            return dtoValidationResults;
        }

        /// <summary>
        /// A null UserDefinedID1 counts as valid; a value such as 7 passes only if an
        /// OrganizationsUserDef1 entry with OrgUserDef1ID 7 exists.
        /// </summary>
        private async Task<bool> DoesUserDefinedListOneValueExistAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            return organizationModel.UserDefinedID1.HasValue
                ? await _userDefOneRepository.ExistsAsync(udef => udef.OrgUserDef1ID == organizationModel.UserDefinedID1)
                : true;
        }

        /// <summary>
        /// Same rule as list one, applied to UserDefinedID2 against the second list repository.
        /// </summary>
        private async Task<bool> DoesUserDefinedListTwoValueExistAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            return organizationModel.UserDefinedID2.HasValue
                ? await _userDefTwoRepository.ExistsAsync(udef => udef.OrgUserDef2ID == organizationModel.UserDefinedID2)
                : true;
        }

        /// <summary>
        /// Same rule, applied to UserDefinedID3 against the third list repository.
        /// </summary>
        private async Task<bool> DoesUserDefinedListThreeValueExistAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            return organizationModel.UserDefinedID3.HasValue
                ? await _userDefThreeRepository.ExistsAsync(udef => udef.OrgUserDef3ID == organizationModel.UserDefinedID3)
                : true;
        }

        /// <summary>
        /// Same rule, applied to UserDefinedID4 against the fourth list repository.
        /// </summary>
        private async Task<bool> DoesUserDefinedListFourValueExistAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            return organizationModel.UserDefinedID4.HasValue
                ? await _userDefFourRepository.ExistsAsync(udef => udef.OrgUserDef4ID == organizationModel.UserDefinedID4)
                : true;
        }

        /// <summary>
        /// Same rule, applied to UserDefinedID5 against the fifth list repository.
        /// </summary>
        private async Task<bool> DoesUserDefinedListFiveValueExistAsync<TModel>(TModel organizationModel)
            where TModel : OrganizationDTOPropertiesBase
        {
            return organizationModel.UserDefinedID5.HasValue
                ? await _userDefFiveRepository.ExistsAsync(udef => udef.OrgUserDef5ID == organizationModel.UserDefinedID5)
                : true;
        }

        /// <summary>
        /// Wraps one existence check in its own result set so the caller can gather results list by
        /// list; the delegate receives the model, and a false result adds RecordNotFound with the
        /// table, property and value.
        /// </summary>
        private async Task<DTOValidationResults> ValidateSingleUserDefinedListValueExistsAsync<TModel>(TModel organizationModel,
                                                                                                       Func<TModel, Task<bool>> doesEntityExistAsyncDelegate,
                                                                                                       string tableName,
                                                                                                       string propertyName,
                                                                                                       string propertyValue)
            where TModel : OrganizationDTOPropertiesBase
        {
            var dtoValidationResults = new DTOValidationResults();

            await ValidatePropertyAsync(organizationModel,
                doesEntityExistAsyncDelegate,
                dtoValidationResults,
                ApplicationResourceManager.ResourceString.RecordNotFound,
                tableName,
                propertyName,
                propertyValue);

            return dtoValidationResults;
        }

        /// <summary>
        /// Picks the path by context. Create and update go through the sanitizing wrapper; read
        /// does not. Any other context returns an empty result set, meaning no errors.
        /// </summary>
        public async Task<DTOValidationResults> ValidateDataModelAsync<TOrganizationModel>(TOrganizationModel organizationDTO,
                                                                                           Globals.ValidationContext validationContext)
            where TOrganizationModel : OrganizationDTOBase
        {
            switch (validationContext)
            {
                case Globals.ValidationContext.Read:
                    // The as cast yields null when the DTO is not a ReadOrganizationDTO.
                    return ValidateForReadForOrganizationID(organizationDTO as ReadOrganizationDTO);

                case Globals.ValidationContext.Create:
                    // If the DTO is not a CreateOrganizationDTO, the cast gives null and the
                    // baseline reports the critical null result; the lambda delays the cast and
                    // validation until after sanitizing.
                    return await ValidateOrganizationModelAfterSanitizingTextPropertiesAsync(organizationDTO,
                        () => ValidateForCreateOrganizationAsync(organizationDTO as CreateOrganizationDTO));

                case Globals.ValidationContext.Update:
                    // Same pattern as create, casting to UpdateOrganizationDTO inside the delayed
                    // lambda.
                    return await ValidateOrganizationModelAfterSanitizingTextPropertiesAsync(organizationDTO, 
                        () => ValidateForUpdateOrganizationAsync(organizationDTO as UpdateOrganizationDTO));

                default:
                    return new DTOValidationResults();
            }
        }

        /// <summary>
        /// Disposes the five list repositories on the first call only; the flag is set on every
        /// call, and the disposing argument does not change what happens.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _userDefOneRepository?.Dispose();

                _userDefTwoRepository?.Dispose();

                _userDefThreeRepository?.Dispose();

                _userDefFourRepository?.Dispose();

                _userDefFiveRepository?.Dispose();
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Public disposal hands off to Dispose(bool) with true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
