/*
 * Creates an organization for a user and returns it as read back from storage. Create checks the
 * Organizations_Add claim first, then runs the injected validator and turns its result into
 * Information entries. Only if the response is still successful does it hand off to
 * TryAddOrganization. That helper writes through ICreateOrganizationRepository, then queries
 * IOrganizationRepository by the returned id, so the caller gets the stored record rather than the
 * input. Each stage reports problems as Information entries on the response instead of throwing.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Organizations
{
    public class CreateOrganizationInteractor : ICreateOrganizationInteractor
    {
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IOrganizationRepository _organizationRepository;
        /// <summary>
        /// Used only for the write; the read-back of the new organization goes through
        /// _organizationRepository.
        /// </summary>
        private readonly ICreateOrganizationRepository _createOrganizationRepository;
        private readonly ILogger<CreateOrganizationInteractor> _logger;
        private readonly IValidator<CreateOrganization> _organizationValidator;

        public CreateOrganizationInteractor(
            ILogger<CreateOrganizationInteractor> logger,
            IClaimsAuthorizer claimsAuthorizer,
            IOrganizationRepository organizationRepository,
            ICreateOrganizationRepository createOrganizationRepository,
            IValidator<CreateOrganization> organizationValidator
            )
        {
            _logger = logger;
            _claimsAuthorizer = claimsAuthorizer;
            _organizationRepository = organizationRepository;
            _createOrganizationRepository = createOrganizationRepository;
            _organizationValidator = organizationValidator;
        }

        public async Task<ServiceLayerResponse<ExistingOrganization>> Create(CreateOrganization createOrganization, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ExistingOrganization>();
            try
            {
                // Authorization comes before validation, so an unauthorized user gets only the
                // Unauthorized entry and no validation messages.
                if (await _claimsAuthorizer.Authorize(Models.Authorization.AuthorizationClaim.Organizations_Add, initiatingUser))
                {
                    response.Information.AddRange(await ValidateAsync(createOrganization));
                    // IsSuccess is read after the validation entries are added. When it is false,
                    // the response carrying those entries is returned and nothing is saved;
                    // otherwise a fresh response from TryAddOrganization is returned.
                    return response.IsSuccess
                        ? await TryAddOrganization(createOrganization, initiatingUser.Id)
                        : response;
                }

                response.AddInfo<Unauthorized>("User is not authorized to create an Organization");
                return response;
            }
            catch (Exception ex)
            {
                // Catches failures from the authorizer or the validator; exceptions inside
                // TryAddOrganization are handled by its own catch and never reach this block.
                _logger.Error(ex.Message, ex);
                return response.AddInfo<Failure>("A problem occurred while trying to create the Organization");
            }
        }

        private async Task<ServiceLayerResponse<ExistingOrganization>> TryAddOrganization(CreateOrganization createOrganization, string initiatingUser)
        {
            try
            {
                var createdOrgId = await _createOrganizationRepository.CreateOrganization(createOrganization, initiatingUser);

                // Reads the new organization back with an exact-match id filter and a page size of
                // 1, e.g. a returned id of 42 gives Values { 42 }.
                var paged = await _organizationRepository.GetPaged(new OrganizationFilter()
                {
                    Id = new Models.Filters.FieldFilters.IntFilter()
                    {
                        Type = Models.Filters.FieldFilters.IntMatchType.Equal,
                        Values = new() { createdOrgId }
                    },
                    PageSize = 1,
                });

                // First throws when the lookup returns no items; that exception lands in the catch
                // below and becomes a Failure response.
                return new ServiceLayerResponse<ExistingOrganization>().SetData(paged.Items.First());
            }
            catch (Exception exception)
            {
                _logger.Error("A problem occurred while saving the Organization", exception);
                return new ServiceLayerResponse<ExistingOrganization>()
                    .AddInfo<Failure>("A problem occurred while saving the Organization");
            }
        }

        private async Task<IEnumerable<Information>> ValidateAsync(CreateOrganization createOrganization)
        {
            var r = await _organizationValidator.ValidateAsync(createOrganization);
            return r.ToValidationErrors();
        }
    }
}
