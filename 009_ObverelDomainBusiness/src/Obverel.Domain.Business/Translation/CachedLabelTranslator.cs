/*
 * Substitutes configurable label placeholders such as {custom.issue.label} in text with values
 * taken from application parameters and special function labels. The table that maps each
 * placeholder to a key is fixed in the class. The dictionary from key to value is built once and
 * kept in a shared cache under one key. The synchronous translation path and the async
 * SetupTranslations preload both fill that same cache entry, so whichever runs first supplies the
 * stored dictionary until InvalidateCache removes it. Translation then walks the table in order
 * and rewrites each matching placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using static Obverel.Domain.Common.ExtensionMethods.ExtensionMethods;
using ApplicationParameter = Obverel.Domain.Common.Globals.Globals.ApplicationParameter;

namespace Obverel.Domain.Business.Translation;

public class CachedLabelTranslator : ICachedLabelTranslator
{
    private readonly IApplicationParameterInteractor _applicationParameters;
    private readonly ISpecialFunctionRepository _specialFunctionRepository;
    /// <summary>
    /// Shared store for the replacement dictionary, so repository and parameter reads happen only
    /// when the entry is absent.
    /// </summary>
    private readonly ICacheInteractor _cacheInteractor;

    /// <summary>
    /// One key used by both loaders and by InvalidateCache; both loaders must keep this key and the
    /// same value type so that a preload serves later synchronous translations.
    /// </summary>
    private const string _labelReplacementsCacheKey = "LabelTranslator_Replacements";

    /// <summary>
    /// Ordered list of placeholder tokens and the dictionary keys that supply their text. Two
    /// tokens may share a key: {custom.locations.label} and {custom.location.label} both read
    /// LocationLabel. The six special function keys are plain strings because their values come
    /// from the special function repository, and they must match the names added in both loaders.
    /// Each token is passed to Regex.Replace as a pattern, matched without regard to case.
    /// </summary>
    private readonly IEnumerable<(string Token, string Key)> _labelParameterMapping = new List<(string, string)>
    {
        ("{custom.issue.label}", ApplicationParameter.IssueLabel.ToString()),
        ("{custom.issue.label.plural}", ApplicationParameter.IssueLabelPlural.ToString()),
        ("{custom.issuetype.label}", ApplicationParameter.IssueTypeLabel.ToString()),
        ("{custom.issuetype.label.plural}", ApplicationParameter.IssueTypeLabelPlural.ToString()),
        ("{custom.asset.label}", ApplicationParameter.AssetLabel.ToString()),
        ("{custom.asset.label.plural}", ApplicationParameter.AssetLabelPlural.ToString()),
        ("{custom.billing.label}", ApplicationParameter.BillingLabel.ToString()),
        ("{custom.projects.label}", ApplicationParameter.ProjectsLabel.ToString()),
        ("{custom.projects.label.plural}", ApplicationParameter.ProjectsLabelPlural.ToString()),
        ("{custom.projectcategory.label}", ApplicationParameter.ProjectCategoryLabel.ToString()),
        ("{custom.projectcategory.label.plural}", ApplicationParameter.ProjectCategoryLabelPlural.ToString()),
        ("{custom.location.label}", ApplicationParameter.LocationLabel.ToString()),
        ("{custom.location.udf.text.one}", ApplicationParameter.LocationTextI.ToString()),
        ("{custom.location.udf.text.two}", ApplicationParameter.LocationTextII.ToString()),
        ("{custom.location.udf.text.three}", ApplicationParameter.LocationTextIII.ToString()),
        ("{custom.subject.label}", ApplicationParameter.SubjectLabel.ToString()),
        ("{custom.browsertitle.label}", ApplicationParameter.BrowserTitle.ToString()),
        ("{custom.customerid.label}", ApplicationParameter.CustomerIdLabel.ToString()),
        ("{custom.knowledgeBase.label}", ApplicationParameter.KnowledgeBaseLabel.ToString()),
        ("{custom.specialfunctiontable.label}", "SpecialFunctionTableLabel"),
        ("{custom.specialfunction1.label}", "SpecialFunction1Label"),
        ("{custom.specialfunction2.label}", "SpecialFunction2Label"),
        ("{custom.specialfunction3.label}", "SpecialFunction3Label"),
        ("{custom.specialfunction4.label}", "SpecialFunction4Label"),
        ("{custom.specialfunction5.label}", "SpecialFunction5Label"),
        ("{custom.locations.label}", ApplicationParameter.LocationLabel.ToString()),
        ("{custom.locations.menu.label}", ApplicationParameter.LocationsMenuLabel.ToString()),
        ("{custom.region.label}", ApplicationParameter.RegionLabel.ToString()),
        ("{custom.organization.label}", ApplicationParameter.OrganizationLabel.ToString()),            // organization label params
        ("{custom.organization.label.plural}", ApplicationParameter.OrganizationLabelPlural.ToString()),
        ("{custom.organization.udf.list.one}", ApplicationParameter.OrganizationListI.ToString()),       // org list parameters
        ("{custom.organization.udf.list.two}", ApplicationParameter.OrganizationListII.ToString()),
        ("{custom.organization.udf.list.three}", ApplicationParameter.OrganizationListIII.ToString()),
        ("{custom.organization.udf.list.four}", ApplicationParameter.OrganizationListIV.ToString()),
        ("{custom.organization.udf.list.five}", ApplicationParameter.OrganizationListV.ToString()),
        ("{custom.organization.udf.text.one}", ApplicationParameter.OrganizationTextI.ToString()),       // org text parameters
        ("{custom.organization.udf.text.two}", ApplicationParameter.OrganizationTextII.ToString()),
        ("{custom.organization.udf.text.three}", ApplicationParameter.OrganizationTextIII.ToString()),
        ("{custom.organization.udf.text.four}", ApplicationParameter.OrganizationTextIV.ToString()),
        ("{custom.organization.udf.text.five}", ApplicationParameter.OrganizationTextV.ToString()),
        ("{custom.organization.udf.date.one}", ApplicationParameter.OrganizationDateI.ToString()),       // organization date params
        ("{custom.organization.udf.date.two}", ApplicationParameter.OrganizationDateII.ToString()),
        ("{custom.user.udf.text.one}", ApplicationParameter.UserTextI.ToString()),                       // user text parameters
        ("{custom.user.udf.text.two}", ApplicationParameter.UserTextII.ToString()),
        ("{custom.user.udf.text.three}", ApplicationParameter.UserTextIII.ToString()),
        ("{custom.user.udf.date}", ApplicationParameter.UserDateI.ToString()),
        ("{custom.user.udf.list.one}", ApplicationParameter.UserListI.ToString()),                       // user list parameters
        ("{custom.user.udf.list.two}", ApplicationParameter.UserListII.ToString()),
        ("{custom.user.udf.list.three}", ApplicationParameter.UserListIII.ToString()),
        ("{custom.submitter.label}", ApplicationParameter.SubmitterLabel.ToString()),                    // submitter label related parameters
    };

    public CachedLabelTranslator(
        IApplicationParameterInteractor applicationParameters,
        ISpecialFunctionRepository specialFunctionRepository,
        ICacheInteractor cacheInteractor)
    {
        _applicationParameters = applicationParameters;
        _specialFunctionRepository = specialFunctionRepository;
        _cacheInteractor = cacheInteractor;
    }

    public string TranslateLabels(string input)
    {
        // Goes through the synchronous loader, so a call that finds the cache empty waits for the
        // database read.
        return TranslateLabelsSync(input);
    }

    public string TranslateLabelsSync(string input)
    {
        // The dictionary is resolved before any replacement runs; on a cache miss it is built
        // here.
        var replacements = GetReplacementsSync();
        return ReplaceLabels(input, replacements);
    }

    /// <summary>
    /// Warms the cache through the async loader so that later synchronous translations find the
    /// dictionary already stored. Unlike the sync loader, this path catches no loader failure
    /// itself.
    /// </summary>
    public async Task SetupTranslations()
    {
        // Uses GetOrSet, fetching only when not cached
        await GetReplacementsAsync();
    }

    public void InvalidateCache()
    {
        // After removal, the next translation or SetupTranslations call rebuilds the dictionary,
        // which picks up changed parameter or special function labels.
        _cacheInteractor.Remove(_labelReplacementsCacheKey);
    }

    private IReadOnlyDictionary<string, string> GetReplacementsSync()
    {
        return _cacheInteractor.GetOrSet<IReadOnlyDictionary<string, string>>(_labelReplacementsCacheKey, () =>
        {
            // Any failure while loading or merging yields an empty dictionary, so no key is found
            // and text keeps its placeholders. One such failure is a ToDictionary throw when an
            // application parameter key equals a special function key with a different value,
            // because Union drops only pairs that match in both key and value.
            try
            {
                // Try to load from database synchronously
                var specialFunctionLabels = _specialFunctionRepository.GetSpecialFunctionLabelsSync();
                // Merges the application parameter pairs with the six special function labels into
                // one map. For example, a parameter IssueLabel with value Ticket becomes the entry
                // IssueLabel to Ticket, and the table's IssueLabel key then finds it.
                return _applicationParameters.CurrentlyDefinedApplicationParameters
                    .Select(p => (p.Key, p.Value))
                    .Union([
                        ("SpecialFunctionTableLabel", specialFunctionLabels.TableLabel),
                        ("SpecialFunction1Label", specialFunctionLabels.Field1Label),
                        ("SpecialFunction2Label", specialFunctionLabels.Field2Label),
                        ("SpecialFunction3Label", specialFunctionLabels.Field3Label),
                        ("SpecialFunction4Label", specialFunctionLabels.Field4Label),
                        ("SpecialFunction5Label", specialFunctionLabels.Field5Label)
                    ])
                    .ToDictionary(p => p.Item1, p => p.Item2);
            }
            catch (System.Exception)
            {
                // Return empty dictionary - labels will retain original {custom.*.label} placeholder text.
                return new Dictionary<string, string>();
            }
        });
    }

    /// <summary>
    /// Async counterpart of GetReplacementsSync that builds the same dictionary from the awaited
    /// repository call. No result is returned, because only the cache entry it leaves behind is
    /// used.
    /// </summary>
    private async Task GetReplacementsAsync()
    {
        // GetOrSet will return cached value if it exists
        await _cacheInteractor.GetOrSet<IReadOnlyDictionary<string, string>>(
            _labelReplacementsCacheKey,
            async () =>
            {
                // Load from database only if not cached
                var specialFunctionLabels = await _specialFunctionRepository.GetSpecialFunctionLabels();
                // Must stay identical to the merge in the sync loader, or the cached dictionary
                // would differ depending on which path filled it first.
                return _applicationParameters.CurrentlyDefinedApplicationParameters
                    .Select(p => (p.Key, p.Value))
                    .Union([
                        ("SpecialFunctionTableLabel", specialFunctionLabels.TableLabel),
                        ("SpecialFunction1Label", specialFunctionLabels.Field1Label),
                        ("SpecialFunction2Label", specialFunctionLabels.Field2Label),
                        ("SpecialFunction3Label", specialFunctionLabels.Field3Label),
                        ("SpecialFunction4Label", specialFunctionLabels.Field4Label),
                        ("SpecialFunction5Label", specialFunctionLabels.Field5Label)
                    ])
                    .ToDictionary(p => p.Item1, p => p.Item2);
            });
    }

    /// <summary>
    /// Folds over the token table, feeding each step's output into the next Regex.Replace, so
    /// replacements build up in table order.
    /// </summary>
    private string ReplaceLabels(string input, IReadOnlyDictionary<string, string> replacements)
    {
        // The token itself is passed to ValueForKeyOrDefault as the default, and the chosen text
        // is HTML-decoded before insertion. Trace: with IssueLabel set to Ticket, the input "Add
        // {CUSTOM.ISSUE.LABEL}" becomes "Add Ticket", because IgnoreCase lets the upper-case
        // placeholder match.
        return _labelParameterMapping.Aggregate(input, (current, replacement) =>
            Regex.Replace(current, replacement.Token, StringAsHtml.Decode(replacements.ValueForKeyOrDefault(replacement.Key, replacement.Token)), RegexOptions.IgnoreCase));
    }
}
