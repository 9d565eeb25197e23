/*
 * Turns tokens parsed from an incoming email into field changes for a new or existing issue. Both
 * public entry points go through GetMappedTokens. It loads the token definitions once and then
 * resolves sub status, priority, assignee, next action, user defined fields, close flag and
 * location in sequence. A token counts only when a definition for its action exists and a token
 * carries that definition's name. Each field also has its own permission, existence or
 * configuration check, and a field that fails them gets no value. New issues get a clone carrying
 * the results, while existing issues get a FieldsToUpdate whose missing values are unwrapped
 * through Or().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Obverel.Domain.Common.Infrastructure;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.MessageToken
{
    public class TokenMapper : ITokenMapper
    {
        private readonly ISubStatusRepository _subStatusRepository;
        private readonly IPriorityRepository _priorityRepository;
        private readonly ILocationRepository _locationRepository;
        private readonly IUserRepository _userRepository;
        private readonly ITokenDefinitionRepository _tokenDefinitionRepository;
        private readonly IIssueRepository _issueRepository;
        private readonly IParametersRepository _parametersRepository;
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        /// <summary>
        /// User defined field tokens are resolved by this mapper rather than here, and it receives
        /// both user ids that GetMappedTokens holds.
        /// </summary>
        private readonly IUdfTokenMapper _udfTokenMapper;
        private readonly ILogger<TokenMapper> _logger;
        private readonly IUserIdsFactory _userIdsFactory;

        public TokenMapper(ISubStatusRepository subStatusRepository, IPriorityRepository priorityRepository, IUserRepository userRepository, ITokenDefinitionRepository tokenDefinitionRepository, IUdfTokenMapper udfTokenMapper, IIssueRepository issueRepository, IParametersRepository parametersRepository, ILocationRepository locationRepository, IApplicationLicenseInteractor applicationLicenseInteractor, IUserIdsFactory userIdsFactory, ILogger<TokenMapper> logger)
        {
            // The logger is assigned before the other argument checks, so the entry is logged even
            // when a later null argument throws.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            
            _subStatusRepository = subStatusRepository ?? throw new ArgumentNullException(nameof(subStatusRepository));
            _priorityRepository = priorityRepository ?? throw new ArgumentNullException(nameof(priorityRepository));
            _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
            _tokenDefinitionRepository = tokenDefinitionRepository ?? throw new ArgumentNullException(nameof(tokenDefinitionRepository));
            _udfTokenMapper = udfTokenMapper ?? throw new ArgumentNullException(nameof(udfTokenMapper));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            _locationRepository = locationRepository ?? throw new ArgumentNullException(nameof(locationRepository));
            _issueRepository = issueRepository;
            _applicationLicenseInteractor = applicationLicenseInteractor;
            _userIdsFactory = userIdsFactory;
            
            _logger.LogExit();
        }

        /// <summary>
        /// Returns a copy of the issue with the mapped values. SubmittedBy.Id becomes the owner
        /// used by the close check and the user defined field mapper. submittingUserIid is the
        /// acting user whose permissions gate the fields.
        /// </summary>
        public async Task<NewIssue> MapTokensToNewIssue(NewIssue issue, IList<Token> tokens, String submittingUserIid)
        {
          _logger.LogEntry();
          _logger.LogIncomingValues(new
          {
            issue = issue,
            tokens = tokens,
            submittingUserIid = submittingUserIid
          });
          
          // Checked before mapping because issue.Status and issue.SubmittedBy are read to build
          // the arguments for GetMappedTokens.
          if (issue == null)
          {
            throw new ArgumentNullException(nameof(issue));
          }

          var mappedTokens = await GetMappedTokens(tokens, issue.Status, issue.SubmittedBy.Id, submittingUserIid);

          var result = issue.CloneWith(
              newSubStatusId: mappedTokens.NewSubStatusId
            , newAssignedTo: mappedTokens.NewAssignedTo
            , newPriorityId: mappedTokens.NewPriorityId
            , newNextActionedTo: mappedTokens.NewNextActionedTo
            , newAdditionalUserDefinedFields: mappedTokens.NewUserDefinedFields
            , newShouldClose: mappedTokens.NewShouldClose
            , newLocationIid: mappedTokens.NewLocationIid
            );
          
          _logger.LogOutgoingValues(new { result = result });
          _logger.LogExit(); 

          return result;
        }

        /// <summary>
        /// Here CreatedBy is passed as the issue owner, and initiatingUserId is passed as the
        /// acting user whose permissions are checked.
        /// </summary>
        public async Task<FieldsToUpdate> MapTokensToFieldsToUpdateForExistingIssue(ExistingIssue issue, IList<Token> tokens, String initiatingUserId)
        {
          _logger.LogEntry();
          _logger.LogIncomingValues(new
          {
            issue = issue,
            tokens = tokens,
            initiatingUserId = initiatingUserId
          });

          if (issue == null) throw new ArgumentNullException(nameof(issue));

          // The result is built from this empty set when the access check below skips mapping, so
          // no repository lookups run in that case.
          var mappedTokens = new MappedTokens();
          var userInvolvedInIssue = await _issueRepository.DoesUserHaveAccessToIssueOnlyDueToDistributionList(initiatingUserId, issue.IssueNbr);
          
          // A user who reaches the issue only through a distribution list may apply tokens only
          // with CanUseTokenSee; otherwise the tokens are ignored.
          if (!userInvolvedInIssue || _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId, UserPermissions.CanUseTokenSee))
          {
            mappedTokens = await GetMappedTokens(tokens, issue.Status, issue.CreatedBy, initiatingUserId);
          }

          // Or() unwraps each Optional. The close flag falls back to false and user defined fields
          // fall back to an empty sequence, so those two always carry a usable value.
          var result = new FieldsToUpdate {
              SubStatusId = mappedTokens?.NewSubStatusId.Or()
            , PriorityId = mappedTokens?.NewPriorityId.Or()
            , AssignedTo = mappedTokens?.NewAssignedTo.Or()
            , NextActionedTo = mappedTokens?.NewNextActionedTo.Or()
            , ShouldCloseIssue = mappedTokens?.NewShouldClose.Or(false) ?? false
            , UserDefinedFields = mappedTokens?.NewUserDefinedFields.Or(Enumerable.Empty<KeyValuePair<int, String>>())
            , LocationIid = mappedTokens?.NewLocationIid.Or()
          };

          _logger.LogOutgoingValues(new { result = result });
          _logger.LogExit(); 

          return result;
        }

        /// <summary>
        /// Runs the full mapping, with every repository and permission lookup it involves, just to
        /// read the close flag.
        /// </summary>
        public async Task<Boolean> IsCloseIssueTokenMappedToExistingIssue(ExistingIssue issue, IList<Token> tokens, String initiatingUserId)
        {
            var fieldsToUpdate = await MapTokensToFieldsToUpdateForExistingIssue(issue, tokens, initiatingUserId);
            return fieldsToUpdate.ShouldCloseIssue;
        }

        /// <summary>
        /// Definitions are loaded once and shared by every lookup, and the lookups are awaited one
        /// after another in the listed order. The last argument is the acting user for permission
        /// checks. The third is the issue owner, used only by the user defined field mapper and the
        /// close check.
        /// </summary>
        private async Task<MappedTokens> GetMappedTokens(IList<Token> tokens, IssueStatus status, String initiatingUserId, String submittingUserId)
        {
            // Null tokens throw here. For an existing issue this point is reached only when the
            // access check allows mapping.
            if (tokens == null) throw new ArgumentNullException(nameof(tokens));

            var tokenDefinitions = await _tokenDefinitionRepository.GetTokenDefinitions();

            return new MappedTokens
            {
                NewSubStatusId =       await GetSubStatusFromTokens(tokens, tokenDefinitions, submittingUserId),
                NewPriorityId =        await GetPriorityFromTokens(tokens, tokenDefinitions, submittingUserId),
                NewAssignedTo =        await GetAssignedToFromTokens(tokens, tokenDefinitions, submittingUserId),
                NewNextActionedTo =    await GetNextActionToFromTokens(tokens, tokenDefinitions, submittingUserId),
                NewUserDefinedFields = await _udfTokenMapper.GetUserDefinedFieldsFromTokens(tokens, tokenDefinitions, initiatingUserId, submittingUserId),
                NewShouldClose =       await GetShouldCloseFromTokens(tokens, tokenDefinitions, status, initiatingUserId, submittingUserId),
                NewLocationIid =       await GetLocationIdFromTokens(tokens, tokenDefinitions),
            };
        }

        /// <summary>
        /// The token value is looked up by name only when the acting user holds CanSetSubstatus;
        /// with no token or no permission the result is NoValue.
        /// </summary>
        private async Task<Optional<int?>> GetSubStatusFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions, String submittingUserId)
        {
            var subStatusToken = GetTokenIfExists(tokens, TokenAction.SubStatus, tokenDefinitions);

            return subStatusToken != null && _applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanSetSubstatus) 
                ? await _subStatusRepository.FindByName(subStatusToken.Value)
                : Optional<int?>.NoValue;
        }

        private async Task<Optional<int?>> GetPriorityFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions, String submittingUserId)
        {
            var priorityToken = GetTokenIfExists(tokens, TokenAction.Priority, tokenDefinitions);

            // The priority's Id is taken, and the null-conditional keeps a name that matches no
            // priority from throwing.
            return priorityToken != null && _applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanSetPriority) 
                ? (await _priorityRepository.FindByName(priorityToken.Value))?.Id 
                : Optional<int?>.NoValue;
        }

        /// <summary>
        /// Four checks run in order, each short-circuiting the rest: a token is present, the acting
        /// user holds CanAssign, a user named by the token value exists, and that user holds
        /// CanBeAssignedTo. For example, a token naming an existing user who lacks CanBeAssignedTo
        /// yields NoValue.
        /// </summary>
        private async Task<Optional<IUserIds>> GetAssignedToFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions, String submittingUserId)
        {
            var assignedToToken = GetTokenIfExists(tokens, TokenAction.AssignedTo, tokenDefinitions);
            var userCanUpdateAssignedTo = assignedToToken != null && _applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanAssign);

            if (userCanUpdateAssignedTo)
              userCanUpdateAssignedTo = await _userRepository.Exists(assignedToToken.Value);

            return userCanUpdateAssignedTo && _applicationLicenseInteractor.DoesUserHavePermission(assignedToToken.Value, UserPermissions.CanBeAssignedTo) ? new Optional<IUserIds>(_userIdsFactory.Create(assignedToToken.Value)) : Optional<IUserIds>.NoValue;
        }

        /// <summary>
        /// Follows the same chain as the assignee, but uses CanAssignNextAction for the acting user
        /// and CanBeAssignedNextAction for the named user.
        /// </summary>
        private async Task<Optional<IUserIds>> GetNextActionToFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions, String submittingUserId)
        {
            var nextActionToken = GetTokenIfExists(tokens, TokenAction.NextAction, tokenDefinitions);
            var userCanUpdateNextActionTo = nextActionToken != null && _applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanAssignNextAction);

            if (userCanUpdateNextActionTo)
              userCanUpdateNextActionTo = await _userRepository.Exists(nextActionToken.Value);

            return userCanUpdateNextActionTo && _applicationLicenseInteractor.DoesUserHavePermission(nextActionToken.Value, UserPermissions.CanBeAssignedNextAction) ? new Optional<IUserIds>(_userIdsFactory.Create(nextActionToken.Value)) : Optional<IUserIds>.NoValue;
        }

        /// <summary>
        /// No user permission is checked for location. The token applies only when the parameters
        /// say locations are enabled, and its value is passed to FindById.
        /// </summary>
        private async Task<Optional<Int32?>> GetLocationIdFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions)
        {
            var locationIdToken = GetTokenIfExists(tokens, TokenAction.LocationId, tokenDefinitions);
            var userCanUpdateLocation = locationIdToken != null;

            if (userCanUpdateLocation)
                userCanUpdateLocation = await _parametersRepository.AreLocationsEnabled();

            // A location that is not found gives a null Iid through the null-conditional instead
            // of throwing.
            return userCanUpdateLocation ? (await _locationRepository.FindById(locationIdToken.Value))?.Iid : Optional<int?>.NoValue;
        }

        /// <summary>
        /// Only true or false is returned. True needs a close token, an Open issue and
        /// CanCloseIssues for the acting user. If that user also holds CanCloseOwnIssuesOnly, they
        /// must equal the issue owner. For example, acting user u2 with both permissions on an
        /// issue owned by u1 gets false.
        /// </summary>
        private async Task<Optional<Boolean>> GetShouldCloseFromTokens(IEnumerable<Token> tokens, IList<TokenDefinition> tokenDefinitions, IssueStatus status, String initiatingUserId, String submittingUserId)
        {
            // Keeps the method asynchronous although every check in it is synchronous.
            await Task.CompletedTask;
            if (GetTokenIfExists(tokens, TokenAction.CloseIssue, tokenDefinitions) != null 
                && status == IssueStatus.Open 
                && _applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanCloseIssues))
            {
              if (!_applicationLicenseInteractor.DoesUserHavePermission(submittingUserId, UserPermissions.CanCloseOwnIssuesOnly) || submittingUserId == initiatingUserId)
              {
                return true;     
              }
              
            }

            return false;
        }

        /// <summary>
        /// Takes the first definition for the action and returns the first token whose name equals
        /// that definition's name, ignoring case. Later tokens with the same name and later
        /// definitions for the same action are ignored. Returns null when no definition or no token
        /// matches.
        /// </summary>
        private Token GetTokenIfExists(IEnumerable<Token> tokens, TokenAction action, IList<TokenDefinition> tokenDefinitions)
        {
            if (DoesTokenDefinitionExist(action, tokenDefinitions))
            {
                return tokens.FirstOrDefault(t => t.Name.Equals(GetFirstTokenDefinition(action, tokenDefinitions).Name, StringComparison.InvariantCultureIgnoreCase));
            }

            return null;
        }

        private Boolean DoesTokenDefinitionExist(TokenAction action, IEnumerable<TokenDefinition> tokenDefinitions)
        {
            return tokenDefinitions.Any(m => m.Action == action);
        }

        private TokenDefinition GetFirstTokenDefinition(TokenAction action, IEnumerable<TokenDefinition> tokenDefinitions)
        {
            return tokenDefinitions.First(m => m.Action == action);
        }
    }
}
