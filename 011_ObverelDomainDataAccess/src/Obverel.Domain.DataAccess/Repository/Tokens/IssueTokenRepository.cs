/*
 * Builds an in-memory catalogue of placeholder tokens for issue, organization, project, location
 * and user-role fields, plus the issue user-defined fields read from the issue repository. Each
 * token has a key, a category key, and translated category and field labels. Search fills the
 * catalogue on its first call, then filters, sorts, counts and pages it. The catalogue lives in an
 * instance field, so later searches on the same instance reuse it. Label translation is set up
 * before any token is created, because each token's labels are translated the moment it is made.
 */
using System.Linq;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tokens.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models.Tokens;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Tokens;

public class IssueTokenRepository : IIssueTokenRepository
{
    private readonly ILogger<IssueTokenRepository> _logger;
    /// <summary>
    /// Supplies the issue UDF definitions that LoadTokens turns into extra issue tokens.
    /// </summary>
    private readonly IIssueRepository _issueRepository;
    /// <summary>
    /// Every category and field name passes through TranslateLabels, including those holding
    /// {custom...} placeholders, and SetupTranslations is called before the first of them.
    /// </summary>
    private readonly ILabelTranslator _labelTranslator;

    /// <summary>
    /// Token catalogue shared by every Search on this instance. An empty list means it has not been
    /// loaded yet, and Search only reads it, filtering into new lists.
    /// </summary>
    private readonly List<Token> _tokens = [];

    public IssueTokenRepository(ILogger<IssueTokenRepository> logger, IIssueRepository issueRepository,
        ILabelTranslator labelTranslator)
    {
        _logger = logger;
        _issueRepository = issueRepository;
        _labelTranslator = labelTranslator;
    }

    /// <summary>
    /// Fills the catalogue in one pass: fixed tokens for issues, organizations, projects and
    /// locations, then 21 tokens for each of seven user roles, then one or two tokens per issue
    /// UDF. Later calls see a non-empty list and return without touching the translator or the
    /// database.
    /// </summary>
    private async Task LoadTokens()
    {
        if (_tokens.Count == 0)
        {
            // Must come before any Generate call, since GenerateToken translates category and
            // field names immediately and stores the result.
            await _labelTranslator.SetupTranslations();
            // Each helper fixes the category key and category label, so only the key and field
            // name vary here. The region token is built with the location helper, so it lands in
            // the location category.
            _tokens.AddRange([
                GenerateIssueToken("issue-number", "{custom.issue.label} Number"),
                GenerateIssueToken("issue-adjusted-time-open", "Adjusted Time Open"),
                GenerateIssueToken("issue-cause", "Cause Name"),
                GenerateIssueToken("issue-class", "Class Name"),
                GenerateIssueToken("issue-close-date", "Close Date"),
                GenerateIssueToken("issue-submitted-date", "Submitted Date"),
                GenerateIssueToken("responsible-department-name", "Responsible Department"),
                GenerateIssueToken("issue-template-name", "Associated {custom.issue.label} Template"),
                GenerateIssueToken("issue-submission-method", "Submission Method"),
                GenerateIssueToken("issue-type", "{custom.issuetype.label}"),
                GenerateIssueToken("issue-labor-hours", "Labor Hours"),
                GenerateIssueToken("issue-priority", "Priority Name"),
                GenerateIssueToken("issue-required-by-date", "Required By Date"),
                GenerateIssueToken("issue-status", "Status"),
                GenerateIssueToken("issue-subject", "Subject"),
                GenerateIssueToken("issue-sub-status", "Substatus (Status)"),
                GenerateIssueToken("issue-subtype", "Subtype1"),
                GenerateIssueToken("issue-subtype2", "Subtype2"),
                GenerateIssueToken("issue-subtype3", "Subtype3"),
                GenerateIssueToken("issue-subtype4", "Subtype4"),
                GenerateIssueToken("issue-target-date", "Target Date"),
                GenerateIssueToken("issue-time-open", "Total Time Open"),
                GenerateIssueToken("servicelevel-response-time", "First Response Time"),
                GenerateIssueToken("servicelevel-name", "Service Level"),
                GenerateIssueToken("servicelevel-severity-name", "Severity Name"),
                GenerateIssueToken("asset-name", "{custom.asset.label.plural} (Comma Separated)"),
                GenerateIssueToken("asset-list", "{custom.asset.label.plural} (Bullets)"),
                GenerateIssueToken("configuration-item-name", "Configuration Item Name"),
                GenerateIssueToken("customrecord-1", "{custom.specialfunction1.label}"),
                GenerateIssueToken("customrecord-2", "{custom.specialfunction2.label}"),
                GenerateIssueToken("customrecord-3", "{custom.specialfunction3.label}"),
                GenerateIssueToken("customrecord-4", "{custom.specialfunction4.label}"),
                GenerateIssueToken("customrecord-5", "{custom.specialfunction5.label}"),
                GenerateIssueToken("system-current-date", "Current Date"),
                GenerateIssueToken("system-current-time", "Current Time"),
                
                GenerateOrganizationToken("organization-name", "Name"),
                GenerateOrganizationToken("organization-site-title", "Site Title"),
                GenerateOrganizationToken("organization-contact-person", "Contact Person"),
                GenerateOrganizationToken("organization-email", "Email"),
                GenerateOrganizationToken("organization-phone", "Phone"),
                GenerateOrganizationToken("organization-address", "Address 1"),
                GenerateOrganizationToken("organization-address2", "Address 2"),
                GenerateOrganizationToken("organization-city", "City"),
                GenerateOrganizationToken("organization-state", "State"),
                GenerateOrganizationToken("organization-zip", "Zip"),
                GenerateOrganizationToken("organization-web-address", "Web Address"),
                GenerateOrganizationToken("organization-domain", "IEM Domain"),
                GenerateOrganizationToken("organization-udf-table1", "{custom.organization.udf.list.one}"),
                GenerateOrganizationToken("organization-udf-table2", "{custom.organization.udf.list.two}"),
                GenerateOrganizationToken("organization-udf-table3", "{custom.organization.udf.list.three}"),
                GenerateOrganizationToken("organization-udf-table4", "{custom.organization.udf.list.four}"),
                GenerateOrganizationToken("organization-udf-table5", "{custom.organization.udf.list.five}"),
                GenerateOrganizationToken("organization-udf-text1", "{custom.organization.udf.text.one}"),
                GenerateOrganizationToken("organization-udf-text2", "{custom.organization.udf.text.two}"),
                GenerateOrganizationToken("organization-udf-text3", "{custom.organization.udf.text.three}"),
                GenerateOrganizationToken("organization-udf-text4", "{custom.organization.udf.text.four}"),
                GenerateOrganizationToken("organization-udf-text5", "{custom.organization.udf.text.five}"),
                GenerateOrganizationToken("organization-udf-date1", "{custom.organization.udf.date.one}"),
                GenerateOrganizationToken("organization-udf-date2", "{custom.organization.udf.date.two}"),
                GenerateOrganizationToken("organization-contact-user-name", "Primary Contact User"),
                GenerateOrganizationToken("organization-secondary-contact-user-name", "Secondary Contact User"),
                GenerateOrganizationToken("organization-tertiary-contact-user-name", "Tertiary Contact User"),
                
                GenerateProjectToken("project-code", "Code"),
                GenerateProjectToken("project-title", "Title"),
                GenerateProjectToken("project-status", "Status"),
                GenerateProjectToken("project-substatus", "Sub Status"),
                GenerateProjectToken("project-percent-complete", "Percent Complete"),
                GenerateProjectToken("project-opened-date", "Opened Date"),
                GenerateProjectToken("project-target-date", "Target Date"),
                GenerateProjectToken("project-required-date", "Required Date"),
                GenerateProjectToken("project-estimated-hours", "Estimated Hours"),
                GenerateProjectToken("project-actual-hours", "Actual Hours"),
                GenerateProjectToken("project-estimated-budget", "Estimated Cost"),
                GenerateProjectToken("project-actual-budget", "Actual Cost"),
                GenerateProjectToken("project-organization-name", "{custom.organization.label}"),
                GenerateProjectToken("project-location-name", "{custom.location.label}"),
                GenerateProjectToken("project-manager-name", "Manager"),
                
                GenerateLocationToken("location-id", "Id"),
                GenerateLocationToken("location-name", "Name"),
                GenerateLocationToken("location-phone", "Phone Number"),
                GenerateLocationToken("location-phone2", "Second Phone"),
                GenerateLocationToken("location-fax", "Fax"),
                GenerateLocationToken("location-email", "email"),
                GenerateLocationToken("location-contact-person", "ContactPerson"),
                GenerateLocationToken("location-address", "Address 1"),
                GenerateLocationToken("location-address2", "Address 2"),
                GenerateLocationToken("location-city", "City"),
                GenerateLocationToken("location-state", "State"),
                GenerateLocationToken("location-zip", "Zip"),
                GenerateLocationToken("location-udf-text-1", "{custom.location.udf.text.one}"),
                GenerateLocationToken("location-udf-text-2", "{custom.location.udf.text.two}"),
                GenerateLocationToken("location-udf-text-3", "{custom.location.udf.text.three}"),
                GenerateLocationToken("location-organization-name", "{custom.organization.label}"),
                
                GenerateLocationToken("region-name", "{custom.region.label} Name")
            ]);
            
            
            // Each role adds 21 tokens whose keys are the role prefix plus a field suffix; for
            // example, assignee gives assignee-email and assignee-udf-table2. Seven roles add 147
            // tokens, each with the role prefix as its category key.
            _tokens.AddRange(GenerateUserTokens("logged-in-user", "Logged In User"));
            _tokens.AddRange(GenerateUserTokens("enterer", "Entered By"));
            _tokens.AddRange(GenerateUserTokens("closed-by", "Closed By"));
            _tokens.AddRange(GenerateUserTokens("assignee", "Assigned To"));
            _tokens.AddRange(GenerateUserTokens("next-action", "Next Action"));
            _tokens.AddRange(GenerateUserTokens("reopened-by", "Reopened By"));
            _tokens.AddRange(GenerateUserTokens("submitter", "{custom.submitter.label}"));
            
            // Fetched once and enumerated twice below: one pass for single-value UDFs and one for
            // multi-select ones.
            var udfFields = await _issueRepository.GetUdfDefinitions();
            // Every UDF that is neither multi-select nor tree gets one issue token, keyed by
            // GenerateUdfTokenKey and labelled with the UDF display name. Tree UDFs get no token
            // at all.
            _tokens.AddRange(udfFields
                .Where(udfField => udfField.Type != UdfType.MultiSelect && udfField.Type != UdfType.Tree)
                .Select(udfField => GenerateIssueToken(GenerateUdfTokenKey(udfField as IssueUdfBasicDefinition), udfField.DisplayName)));
            // Each multi-select UDF gets two issue tokens, a comma variant and a bullet variant. A
            // UDF with Id 7 named Tags yields issue-udf-multi-select-comma-7 labelled Tags (Comma
            // Separated) and issue-udf-multi-select-list-7 labelled Tags (Bullets).
            _tokens.AddRange(udfFields
                .Where(udfField => udfField.Type == UdfType.MultiSelect)
                .SelectMany(t => new[]
                {
                    GenerateIssueToken($"issue-udf-multi-select-comma-{t.Id}", t.DisplayName + " (Comma Separated)"),
                    GenerateIssueToken($"issue-udf-multi-select-list-{t.Id}", t.DisplayName + " (Bullets)")
                }));
        }
    }
    
    /// <summary>
    /// Maps a UDF type to a key prefix followed by the UDF Id; for example, Integer with Id 12
    /// gives issue-udf-number-12 and Boolean with Id 3 gives issue-udf-yesno-3. Any other type
    /// throws ArgumentException, which escapes LoadTokens and therefore Search.
    /// </summary>
    private static string GenerateUdfTokenKey(IssueUdfBasicDefinition udfDefinition)
    {
        return udfDefinition.Type switch
        {
            UdfType.Text => $"issue-udf-text-{udfDefinition.Id}",
            UdfType.Note => $"issue-udf-large-text-{udfDefinition.Id}",
            UdfType.List => $"issue-udf-list-{udfDefinition.Id}",
            UdfType.Date => $"issue-udf-date-{udfDefinition.Id}",
            UdfType.Integer => $"issue-udf-number-{udfDefinition.Id}",
            UdfType.Decimal => $"issue-udf-decimal-{udfDefinition.Id}",
            UdfType.HyperLink => $"issue-udf-hyperlink-{udfDefinition.Id}",
            UdfType.Boolean => $"issue-udf-yesno-{udfDefinition.Id}",
            _ => throw new ArgumentException("Invalid UDF Type"),
        };
    }

    /// <summary>
    /// Builds the same 21 user fields for one role. The role prefix becomes both the start of every
    /// key and the category key, and the role name becomes the translated category label.
    /// </summary>
    private IEnumerable<Token> GenerateUserTokens(string categoryKey, string category)
    {
        return [
            GenerateToken(categoryKey + "-id", categoryKey, category, "UserId"),
            GenerateToken(categoryKey + "-first-name", categoryKey, category, "First Name"),
            GenerateToken(categoryKey + "-last-name", categoryKey, category, "Last Name"),
            GenerateToken(categoryKey + "-display-name", categoryKey, category, "Display Name"),
            GenerateToken(categoryKey + "-email", categoryKey, category, "Email"),
            GenerateToken(categoryKey + "-phone", categoryKey, category, "Phone"),
            GenerateToken(categoryKey + "-address", categoryKey, category, "Address 1"),
            GenerateToken(categoryKey + "-address2", categoryKey, category, "Address 2"),
            GenerateToken(categoryKey + "-city", categoryKey, category, "City"),
            GenerateToken(categoryKey + "-state", categoryKey, category, "State"),
            GenerateToken(categoryKey + "-zip", categoryKey, category, "Zip"),
            GenerateToken(categoryKey + "-udf-text1", categoryKey, category, "{custom.user.udf.text.one}"),
            GenerateToken(categoryKey + "-udf-text2", categoryKey, category, "{custom.user.udf.text.two}"),
            GenerateToken(categoryKey + "-udf-text3", categoryKey, category, "{custom.user.udf.text.three}"),
            GenerateToken(categoryKey + "-udf-date", categoryKey, category, "{custom.user.udf.date}"),
            GenerateToken(categoryKey + "-udf-table1", categoryKey, category, "{custom.user.udf.list.one}"),
            GenerateToken(categoryKey + "-udf-table2", categoryKey, category, "{custom.user.udf.list.two}"),
            GenerateToken(categoryKey + "-udf-table3", categoryKey, category, "{custom.user.udf.list.three}"),
            GenerateToken(categoryKey + "-department-name", categoryKey, category, "Department"),
            GenerateToken(categoryKey + "-location-name", categoryKey, category, "{custom.location.label}"),
            GenerateToken(categoryKey + "-primary-organization-name", categoryKey, category, "Primary {custom.organization.label}")
        ];
    }


    /// <summary>
    /// Issue tokens share category key issue and the issue label placeholder as category. The
    /// organization and location helpers below follow the same pattern with their own key and
    /// placeholder.
    /// </summary>
    private Token GenerateIssueToken(string key, string fieldName)
    {
        return GenerateToken(key, "issue", "{custom.issue.label}", fieldName);
    }

    private Token GenerateOrganizationToken(string key, string fieldName)
    {
        return GenerateToken(key, "organization", "{custom.organization.label}", fieldName);
    }
    
    private Token GenerateLocationToken(string key, string fieldName)
    {
        return GenerateToken(key, "location", "{custom.location.label}", fieldName);
    }
    
    /// <summary>
    /// Project is the one category given as plain text rather than a placeholder, though it still
    /// passes through the translator.
    /// </summary>
    private Token GenerateProjectToken(string key, string fieldName)
    {
        return GenerateToken(key, "project", "Project", fieldName);
    }
    
    /// <summary>
    /// Category and FieldName are translated here and stored, so filtering and sorting work on the
    /// displayed labels rather than on raw placeholders. Key and CategoryKey stay as given.
    /// </summary>
    private Token GenerateToken(string key, string categoryKey, string category, string fieldName)
    {
        return new Token
        {
            Key = key,
            CategoryKey = categoryKey,
            Category = _labelTranslator.TranslateLabels(category),
            FieldName = _labelTranslator.TranslateLabels(fieldName)
        };
    }

    /// <summary>
    /// Narrows the list in three stages: category, then category-or-field-name, then excluded keys.
    /// A stage whose filter part is null is skipped, and a match type other than Contains or Exact
    /// leaves the list as it was. The final stage always builds a new list, so the cached catalogue
    /// is never changed. KeysToExclude is enumerated for every token and so must be non-null; an
    /// empty collection keeps everything.
    /// </summary>
    private static List<Token> FilterTokens(List<Token> tokens, TokenInternalFilter filter)
    {
        var filteredTokens = tokens;
        
        if (filter.Category is not null)
        {
            switch (filter.Category.Type)
            {
                // Contains expects at least one value and uses only the first, as a
                // case-insensitive substring test on the category.
                case StringMatchType.Contains:
                    filteredTokens = filteredTokens
                        .Where(t => t.Category.ToLowerInvariant().Contains(filter.Category.Values[0].ToLowerInvariant())).ToList();
                    break;
                // Exact keeps a token whose category equals any of the values, ignoring case.
                case StringMatchType.Exact:
                    filteredTokens = filteredTokens
                        .Where(t =>
                            filter.Category.Values.Select(v => v.ToLowerInvariant()).Contains(t.Category.ToLowerInvariant())).ToList();
                    break;
            }
        }
        
        // A token survives if either its category or its field name matches. If the translator
        // returns plain names unchanged, Contains with email keeps the organization, location and
        // every user-role email token, whatever category they are in.
        if (filter.CategoryOrFieldName is not null)
        {
            string filterValue;
            switch (filter.CategoryOrFieldName.Type)
            {
                case StringMatchType.Contains:
                    // Only the first value is used, lowered once so every token is compared
                    // against the same string.
                    filterValue = filter.CategoryOrFieldName.Values[0].ToLowerInvariant();
                    filteredTokens = filteredTokens
                        .Where(t => t.Category.ToLowerInvariant().Contains(filterValue) || t.FieldName.ToLowerInvariant().Contains(filterValue)).ToList();
                    break;
                case StringMatchType.Exact:
                    // Values are lowered once into a list; a token is kept when its lowered
                    // category or lowered field name equals any of them.
                    var filterValues = filter.CategoryOrFieldName.Values
                        .Select(v => v.ToLowerInvariant()).ToList();
                    filteredTokens = filteredTokens
                        .Where(t => filterValues.Contains(t.Category.ToLowerInvariant()) ||
                                    filterValues.Contains(t.FieldName.ToLowerInvariant())).ToList();
                    break;
            }
        }

        //Always filter excluded keys if supplied.
        filteredTokens = filteredTokens
            .Where(t => filter.KeysToExclude.All(k => t.Key != k)).ToList();

        return filteredTokens;
    }

    /// <summary>
    /// Always orders by Category and then by FieldName; only the direction can change. A null Sort,
    /// or a Field other than the enum's default value, falls through to ascending order. A Sort
    /// whose Field is the default value uses its Direction.
    /// </summary>
    private static List<Token> SortTokens(List<Token> tokens, TokenFilter filter)
    {
        var sortedTokens = tokens;
        
        //The codebase is weird re: our default sort.
        //In quite a few places we determine the default sort via a switch statement on sort being unspecified.
        //But there are others where we use a boolean input (i.e. 0) on sort.
        //Meaning that we've got a bunch of options here.
        //To cover all of my bases, I'm going to handroll one that handles all versions for tokens.
        if (filter.Sort?.Field == default(TokenSortOptions))
        {
            // A Direction that is neither Ascending nor Descending matches no case, so the
            // filtered order is returned unsorted.
            switch (filter.Sort.Direction)
            {
                case SortDirection.Ascending:
                    // Strings compare with the default comparer, and FieldName only breaks ties
                    // within a category.
                    sortedTokens = tokens
                        .OrderBy(t => t.Category)
                        .ThenBy(t => t.FieldName).ToList();
                    break;
                case SortDirection.Descending:
                    sortedTokens = tokens
                        .OrderByDescending(t => t.Category)
                        .ThenByDescending(t => t.FieldName).ToList();
                    break;
            }
        }
        else
        {
            //Default case
            sortedTokens = tokens
                .OrderBy(t => t.Category)
                .ThenBy(t => t.FieldName).ToList();
        }

        return sortedTokens;
    }

    /// <summary>
    /// PageNumber counts from 1: page 3 with size 20 skips 40 and takes the next 20, and a page
    /// past the end gives an empty list. Skip treats a negative count as zero, so page 0 returns
    /// the same items as page 1.
    /// </summary>
    private static List<Token> PageTokens(List<Token> tokens, TokenFilter filter)
    {
        return tokens.Skip((filter.PageNumber - 1) * filter.PageSize)
            .Take(filter.PageSize).ToList();
    }

    /// <summary>
    /// Loads the catalogue if needed, then filters, sorts and pages in that order, so paging always
    /// applies to the sorted matches.
    /// </summary>
    public async Task<Paged<Token>> Search(TokenInternalFilter filter, string? initiatingUserId)
    {
        await LoadTokens();
        var tokens = FilterTokens(_tokens, filter);
        tokens = SortTokens(tokens, filter);
        // Counted after filtering but before paging, so Paged carries the number of all matches;
        // for example, 45 matches on page 3 of size 20 give a total of 45 and 5 items.
        var length = tokens.Count;
        tokens = PageTokens(tokens, filter);

        return new Paged<Token>(length, tokens);
    }
}
