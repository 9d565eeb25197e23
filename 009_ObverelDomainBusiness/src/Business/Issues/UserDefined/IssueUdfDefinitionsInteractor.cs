/*
 * Returns issue user-defined field definitions and hides private ones from callers who lack the
 * UdfViewAny claim. Both public methods first ask the claims authorizer. They then load
 * definitions from the issue repository, cast each one to IssueUdfBasicDefinition, and drop
 * private entries for callers without the claim. Search also validates the nested filter before it
 * touches the repository. Errors are logged and become a Failure response whose data is an empty
 * list rather than null.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined;

public class IssueUdfDefinitionsInteractor : IIssueUdfDefinitionsInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IIssueRepository _issueRepository;
    private readonly IValidator<UdfDefinitionsFilter> _udfDefinitionValidator;
    private readonly ILogger<IssueUdfDefinitionsInteractor> _logger;

    public IssueUdfDefinitionsInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IIssueRepository issueRepository,
        IValidator<UdfDefinitionsFilter> udfDefinitionValidator,
        ILogger<IssueUdfDefinitionsInteractor> logger)
    {
        _claimsAuthorizer = claimsAuthorizer;
        _issueRepository = issueRepository;
        _udfDefinitionValidator = udfDefinitionValidator;
        _logger = logger;
    }

    public async Task<ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>> GetUserDefinedFieldDefinitions(
        IUserIds initiatingUser)
    {
        try
        {
            var response = new ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>()
                .SetData(new List<IssueUdfBasicDefinition>().AsEnumerable());

            var canSeePrivateUdfs =
                await _claimsAuthorizer.Authorize(AuthorizationClaim.UdfViewAny, initiatingUser);

            // The as cast yields null for any item that is not an IssueUdfBasicDefinition.
            // Privileged callers keep such nulls, but for others null?.IsPrivate == false is
            // false, so those items are dropped. The query is not materialized here, so it runs
            // when the caller enumerates the data.
            var definitions = (await _issueRepository.GetUdfDefinitions())
                .Select(x => x as IssueUdfBasicDefinition)
                .Where(udf => canSeePrivateUdfs || udf?.IsPrivate == false);

            return response.SetData(definitions);
        }
        catch (Exception ex)
        {
            _logger.Error(ex.Message, ex);
            return new ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>().AddInfo<Failure>("Something went wrong.")
                .SetData(new List<IssueUdfBasicDefinition>().AsEnumerable());
        }
    }

    public async Task<ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>> Search(
        AdvancedUdfDefinitionFilter filter,
        IUserIds initiatingUser)
    {
        // The response starts with an empty list so that the early return after a failed
        // validation carries empty data, not null.
        var response = new ServiceLayerResponse<IEnumerable<IssueUdfBasicDefinition>>()
            .SetData(new List<IssueUdfBasicDefinition>().AsEnumerable());

        try
        {
            await response.AddValidationAsync(_udfDefinitionValidator, filter.Filter);

            if (!response.IsSuccess)
                return response;

            var canSeePrivateUdfs =
                await _claimsAuthorizer.Authorize(AuthorizationClaim.UdfViewAny, initiatingUser);

            // This changes the caller's own filter object. For example, if an unprivileged caller
            // asks for private fields, the repository search runs without that criterion and the
            // result is then narrowed to public definitions below.
            if (!canSeePrivateUdfs)
                filter.Filter.IsPrivate = null;

            // ToList runs the query inside the try, so repository errors raised during enumeration
            // reach the catch below.
            var udfDefinitions = (await _issueRepository.SearchUdfDefinitions(filter))
                .Select(x => x as IssueUdfBasicDefinition)
                .Where(udf => canSeePrivateUdfs || udf?.IsPrivate == false)
                .ToList();

            return response.SetData(udfDefinitions);
        }
        catch (Exception e)
        {
            _logger.Error("A problem occurred while retrieving Issue UDFs.", e);
            return response.AddInfo<Failure>("A problem occurred while retrieving Issue UDFs.")
                .SetData(new List<IssueUdfBasicDefinition>().AsEnumerable());
        }
    }
}
