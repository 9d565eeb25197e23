/*
 * Validates location DTOs and collects every problem it finds into DTOValidationResults instead of
 * throwing. ValidateDataModelAsync picks the checks from the validation context. Read checks only
 * the LocationID text. Create and update first trim string properties and double single quotes,
 * then run shared baseline checks: a null model, data-annotation results from the base class, the
 * name, and organization and region IDs looked up through their repositories. After that they add
 * their own LocationID rules. Dispose releases the organization repository.
 */
namespace Obverel.DataModels
{
    using Obverel.API.Data.Models.Models.LocationModels;
    using Obverel.API.Data.Models.Models.OrganizationModels;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;
    using Obverel.BusinessLogic;
    using Obverel.Domain.Common.ExtensionMethods;
    using Obverel.Domain.Common.Globals;
    using Obverel.Domain.Common.Validation;
    using Obverel.Domain.Models.Region;
    using Obverel.Resources.Globalization;
using ResourceStrings = Obverel.Resources.Globalization.ApplicationResourceManager.ResourceString;
    using AutoMapper;
    using Obverel.Domain.Common.Reflection;
    using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
    using Obverel.DataModels.DTOs;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using ValidationContext = Obverel.Domain.Common.Globals.Globals.ValidationContext;

    /// <summary>
    /// Builder tied to Location entities; the dependency container from the base class provides the
    /// Location repository used for the LocationID existence checks.
    /// </summary>
    public class LocationDataModelBuilder : DataModelBuilderBase<ReadLocationDTO, Location>, IDisposable
    {
        /// <summary>
        /// The pattern is a negated character class, so a match means the text has at least one
        /// disallowed character. For example, "HQ-1 (East)" has no match and passes, while "HQ#1"
        /// matches on '#' and is rejected.
        /// </summary>
        public const string RegularExpressionForValidatingLocationIdTextValues = @"[^\w _\!\*\-\.\(\)\@]";
        private static readonly Regex _locationIdValidationRegex = new Regex(RegularExpressionForValidatingLocationIdTextValues, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly IRepositoryAsync<Organization> _organizationRepository;
        private readonly IRegionsRepository _regionRepository;

        /// <summary>
        /// The organization and region repositories are held for existence lookups; the container
        /// and mapper go to the base class.
        /// </summary>
        public LocationDataModelBuilder(IDataModelBuilderDependencyContainer<Location> dataModelBuilderDependencyContainer, IRepositoryAsync<Organization> organizationRepository, IRegionsRepository regionRepository, IMapper mapper) : base(dataModelBuilderDependencyContainer, mapper)
        {
            _organizationRepository = organizationRepository;
            _regionRepository       = regionRepository;
        }

        private static bool DoesLocationIdOnlyContainAllowedCharacters(string locationId)
        {
            // Null or empty counts as allowed here because emptiness is reported by a separate
            // rule, so one blank ID does not also produce a character error.
            return string.IsNullOrEmpty(locationId) || !_locationIdValidationRegex.IsMatch(locationId);
        }

        /// <summary>
        /// Returns null for a present model so callers can treat null as "no problem found". A
        /// missing model yields a single Fatal DataModel result naming the DTO type.
        /// </summary>
        private static DTOValidationResult GenerateDTOValidationResultIfDataModelIsNull<TDataModel>(TDataModel dataModelToValidate) where TDataModel : class => dataModelToValidate != null 
                                                                                                                                                ? null 
                                                                                                                                                : new DTOValidationResult(DTOValidationResult.Categories.DataModel, DTOValidationResult.Severities.Fatal, ResourceStrings.RS_DataModelIsNull, typeof(TDataModel).Name);

        private async static Task<DTOValidationResults> ValidateLocationModelAfterSanitizingTextPropertiesAsync<TLocationModel>(TLocationModel locationDTO, Func<Task<DTOValidationResults>> validateLocationModelAsyncDelegate) where TLocationModel : LocationDTOBase
        {
            // Changes the DTO in place before any check runs, so the caller's object stays trimmed
            // and quote-doubled even if validation fails. Null strings stay null because of the
            // null-conditional; "  O'Neil " becomes "O''Neil".
            locationDTO.ModifyAllPropertiesInObjectOfType<TLocationModel, string>(property => property?.Trim().Replace("'", "''"));
            return await validateLocationModelAsyncDelegate();
        } 

        private DTOValidationResults ValidateForReadForLocationID(ReadLocationDTO locationModel)
        {
            DTOValidationResults validationResults = new DTOValidationResults();
             // The three checks run independently and all write to the same results, so one value
             // can produce several errors. A null LocationID fails the first check but passes the
             // character check. Its length is capped at 25.
             ValidateProperty(locationModel, dto => !string.IsNullOrWhiteSpace(dto.LocationID),            validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_whitespace,                                                                                                                             nameof(ReadLocationDTO.LocationID), nameof(ReadLocationDTO));
            ValidateProperty(locationModel, dto => DoesLocationIdOnlyContainAllowedCharacters(dto.LocationID), validationResults, ResourceStrings.RS_Value_is_not_allowed,                                                                                                                          nameof(ReadLocationDTO.LocationID));
            ValidateProperty(locationModel, dto => IsTextValueLessThanOrEqualToMaximumAllowableLength(dto.LocationID, 25),  validationResults, ResourceStrings.RS_Value_length_can_not_exceed_value_allowed,                                                                                                                   nameof(ReadLocationDTO.LocationID));
            return validationResults;
        }

        private async Task<DTOValidationResults> GenerateBaselineDTOValidationResultsInstanceForDataModelAsync<TDataModel>(TDataModel dataModelToValidate) where TDataModel : LocationDTOPropertiesBase
        {
            DTOValidationResults      dtoValidationResults     = new DTOValidationResults();
            // A missing model short-circuits all further checks, so the result set then holds only
            // the fatal entry.
            DTOValidationResult       dtoValidationResult      = GenerateDTOValidationResultIfDataModelIsNull(dataModelToValidate);

            if (dtoValidationResult != null) dtoValidationResults.ValidationResults.Add(dtoValidationResult); else
            {
                // Annotation failures from the base class are wrapped as DTO-category errors; a
                // null enumerable is treated as no failures.
                GenerateValidationResultSetForDataModelValidation(dataModelToValidate)
                    .EmptyEnumerableIfNull()
                    .ToList()
                    .ForEach(validationResult =>
                    {
                        dtoValidationResults.ValidationResults.Add(new DTOValidationResult(DTOValidationResult.Categories.DTO, DTOValidationResult.Severities.Error, validationResult));
                    });

                (await ValidateBasePropertyLocationDataModelAsync(dataModelToValidate)).ValidationResults.ForEachIfNonEmpty((validationResult, index) => dtoValidationResults.ValidationResults.Add(validationResult));
            }

            return dtoValidationResults;
        }

        private async Task<DTOValidationResults> ValidateForCreateLocationAsync(CreateLocationDTO createLocationDto)
        {
            DTOValidationResults validationResults = await GenerateBaselineDTOValidationResultsInstanceForDataModelAsync(createLocationDto);
            // The baseline has already recorded the fatal null-model result, and the property
            // checks below would dereference the DTO, so they are skipped.
            if (createLocationDto == null) return validationResults;

            ValidateProperty(createLocationDto,      dto => !string.IsNullOrWhiteSpace(dto.LocationID),               validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_whitespace,          nameof(CreateLocationDTO.LocationID), nameof(CreateLocationDTO));
                  ValidateProperty(createLocationDto,      dto => DoesLocationIdOnlyContainAllowedCharacters(dto.LocationID), validationResults, ResourceStrings.RS_Value_is_not_allowed,                       createLocationDto.LocationID ?? string.Empty, nameof(CreateLocationDTO.LocationID));
            // Create requires that no stored location already uses this LocationID. Blank IDs
            // count as not existing, so they fail only the empty check above.
            await ValidatePropertyAsync  (createLocationDto, async dto => !await DoesLocationExistAsync(dto.LocationID),       validationResults, ResourceStrings.RS_There_is_already_an_existing_LocationID, createLocationDto.LocationID ?? string.Empty);

            return validationResults;
        }

        private async Task<DTOValidationResults> ValidateForUpdateLocationAsync(UpdateLocationDTO updateLocationDto)
        {
            DTOValidationResults validationResults = await GenerateBaselineDTOValidationResultsInstanceForDataModelAsync(updateLocationDto);
            if (updateLocationDto == null) return validationResults;

            ValidateProperty(updateLocationDto,      dto => !string.IsNullOrWhiteSpace(dto.LocationName),             validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_whitespace,         nameof(UpdateLocationDTO.LocationID), nameof(UpdateLocationDTO));
                  ValidateProperty(updateLocationDto,      dto => DoesLocationIdOnlyContainAllowedCharacters(dto.LocationID), validationResults, ResourceStrings.RS_Value_is_not_allowed,                      updateLocationDto.LocationID ?? string.Empty, nameof(UpdateLocationDTO.LocationID));
            // Update requires the opposite of create: the LocationID must already match a stored
            // location.
            await ValidatePropertyAsync  (updateLocationDto, async dto => await DoesLocationExistAsync(dto.LocationID),        validationResults, ResourceStrings.RS_Could_not_find_a_matching_desired_item, nameof(Location),            nameof(UpdateLocationDTO.LocationID), updateLocationDto.LocationID);

            return validationResults;
        }

        [SuppressMessage("ReSharper", "InconsistentNaming"), SuppressMessage("ReSharper", "IdentifierTypo")]
        private async Task<DTOValidationResults> ValidateBasePropertyLocationDataModelAsync<TLocationDataModel>(TLocationDataModel locationModel) where TLocationDataModel : LocationDTOPropertiesBase
        {
            DTOValidationResults validationResults = new DTOValidationResults();

            ValidateProperty       (locationModel, dto => !string.IsNullOrWhiteSpace(dto.LocationName),                 validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_whitespace,         nameof(LocationDTOPropertiesBase.LocationName),   typeof(TLocationDataModel).Name);
            // Organization and region IDs are optional: null passes, while 0 or a negative value
            // is rejected. For example, OrganizationID = 0 fails here and then also fails the
            // lookup below.
            ValidateProperty       (locationModel, dto => dto.OrganizationID  == null || dto.OrganizationID  > 0,      validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_less_than_one,     nameof(LocationDTOPropertiesBase.OrganizationID));
            // The repository is queried only when an ID is given, so a null ID never triggers a
            // not-found error.
            await ValidatePropertyAsync(locationModel, async dto => dto.OrganizationID == null || await DoesOrganizationExistAsync (dto.OrganizationID), validationResults, ResourceStrings.RS_Could_not_find_a_matching_desired_item,  nameof(Organization), nameof(LocationDTOPropertiesBase.OrganizationID),locationModel.OrganizationID.ToString());
            ValidateProperty       (locationModel, dto => dto.RegionID        == null || dto.RegionID        > 0,      validationResults, ResourceStrings.RS_Value_can_not_be_empty_or_less_than_one,     nameof(LocationDTOPropertiesBase.RegionID));
            await ValidatePropertyAsync(locationModel, async dto => dto.RegionID == null || await DoesRegionExistAsync (dto.RegionID), validationResults, ResourceStrings.RS_Could_not_find_a_matching_desired_item,  "ViewRegion", nameof(LocationDTOPropertiesBase.RegionID),locationModel.RegionID.ToString());

            return validationResults;
        }

        private async Task<bool> DoesLocationExistAsync(string locationId)
        {
            // Whitespace IDs return false without querying the repository.
            return !string.IsNullOrWhiteSpace(locationId) && await DataModelBuilderDependencyContainer.Repository.ExistsAsync(location => location.LocationID == locationId);
        }

        private async Task<bool> DoesRegionExistAsync(int? regionId)
        {
            if (regionId == null) return false;
            // Existence is decided by running a region search filtered on the ID and checking
            // whether any items come back.
            return (await _regionRepository.Search(new RegionFilter { Iid = regionId })).TotalItems > 0;
        }

        private async Task<bool> DoesOrganizationExistAsync(int? organizationId)
        {
            // A null ID short-circuits to false before the repository is queried.
            return organizationId != null && await _organizationRepository.ExistsAsync(org => org.OrganizationID == organizationId.Value);
        }

        public async Task<DTOValidationResults> ValidateDataModelAsync<TLocationModel>(TLocationModel locationDTO, ValidationContext validationContext) where TLocationModel : DTOs.LocationDTOBase
        {
            // Read skips sanitizing and the baseline checks entirely. Any unrecognized context
            // returns an empty result set, which reads as no errors.
            switch (validationContext)
            {
                case ValidationContext.Read:   return ValidateForReadForLocationID(locationDTO as ReadLocationDTO);
                // The as-cast yields null when the DTO is not a CreateLocationDTO, so a wrong type
                // is reported as a fatal null data model rather than an exception. The delegate
                // defers validation until sanitizing has finished.
                case ValidationContext.Create: return await ValidateLocationModelAfterSanitizingTextPropertiesAsync(locationDTO, () => ValidateForCreateLocationAsync(locationDTO as CreateLocationDTO));
                case ValidationContext.Update: return await ValidateLocationModelAfterSanitizingTextPropertiesAsync(locationDTO, () => ValidateForUpdateLocationAsync(locationDTO as UpdateLocationDTO));
                default:                       return new DTOValidationResults();
            }
        }


        /// <summary>
        /// Set after the first Dispose call so repeated calls do not dispose the repository again.
        /// </summary>
        [UsedImplicitly] private bool _isDisposed;
        public void Dispose(bool disposing)
        {
            // Only the organization repository is disposed here; the region repository and the
            // base dependencies are left alone.
            if (!_isDisposed)
            {
                ((IDisposable)_organizationRepository)?.Dispose();
            }
            _isDisposed = true;
        }
        
        public void Dispose()
        {
            // Always passes true, so the managed repository is released.
            Dispose(true);
        }
    }
}
