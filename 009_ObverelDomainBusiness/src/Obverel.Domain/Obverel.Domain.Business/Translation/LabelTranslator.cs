/*
 * Replaces placeholders such as "{custom.issue.label}" in text with configured label values.
 * SetupTranslations must be awaited first. It loads, once per instance, a dictionary of the
 * current application parameters plus six special-function labels read from the repository.
 * TranslateLabels then applies each mapped placeholder in list order as a case-insensitive regex
 * replacement. Each value is run through StringAsHtml.Decode, and the placeholder text itself is
 * passed as the default when its key has no value.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.DataAccess.Models.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.Translation
{
    public class LabelTranslator : ILabelTranslator
    {
        private readonly IApplicationParameterInteractor _applicationParameters;
        private readonly ISpecialFunctionRepository _specialFunctionRepository;
        /// <summary>
        /// Stays null until SetupTranslations completes. After that it is never reloaded, so later
        /// parameter changes are not seen by this instance.
        /// </summary>
        private IReadOnlyDictionary<string, string>? _replacements;

        /// <summary>
        /// Each pair holds a placeholder pattern and the dictionary key whose value replaces it.
        /// Most keys are ApplicationParameter enum names. The special-function keys are literal
        /// strings that must match the ones added in GetReplacements exactly, or they fall back to
        /// the placeholder. Both "{custom.location.label}" and "{custom.locations.label}" read
        /// LocationLabel. Because the placeholders are regex patterns, each "." matches any single
        /// character.
        /// </summary>
        private readonly IEnumerable<(string, string)> _labelParameterMapping = new List<(string, string)>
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
            ("{custom.projectcategory.label}", ApplicationParameter.ProjectCatLabel.ToString()),
            ("{custom.projectcategory.label.plural}", ApplicationParameter.ProjectCatLabelPlural.ToString()),
            ("{custom.location.label}", ApplicationParameter.LocationLabel.ToString()),
            ("{custom.location.udf.text.one}", ApplicationParameter.LocationLabelText1.ToString()),
            ("{custom.location.udf.text.two}", ApplicationParameter.LocationLabelText2.ToString()),
            ("{custom.location.udf.text.three}", ApplicationParameter.LocationLabelText3.ToString()),
            ("{custom.subject.label}", ApplicationParameter.SubjectLabel.ToString()),
            ("{custom.browsertitle.label}", ApplicationParameter.BrowserTitleLabel.ToString()),
            ("{custom.customerid.label}", ApplicationParameter.CustomerIDLabel.ToString()),
            ("{custom.knowledgeBase.label}", ApplicationParameter.KnowledgeBaseLabel.ToString()),
            ("{custom.specialfunctiontable.label}", "SpecialFunctionTableLabel"),
            ("{custom.specialfunction1.label}", "SpecialFunction1Label"),
            ("{custom.specialfunction2.label}", "SpecialFunction2Label"),
            ("{custom.specialfunction3.label}", "SpecialFunction3Label"),
            ("{custom.specialfunction4.label}", "SpecialFunction4Label"),
            ("{custom.specialfunction5.label}", "SpecialFunction5Label"),
            ("{custom.locations.label}", ApplicationParameter.LocationLabel.ToString()),
            ("{custom.locations.menu.label}", ApplicationParameter.LocationMenuLabel.ToString()),
            ("{custom.region.label}", ApplicationParameter.RegionLabel.ToString()),
            ("{custom.organization.label}", ApplicationParameter.OrganizationLabel.ToString()),
            ("{custom.organization.label.plural}", ApplicationParameter.OrganizationLabelPlural.ToString()),
            ("{custom.organization.udf.list.one}", ApplicationParameter.OrganizationUDFListLabelOne.ToString()),
            ("{custom.organization.udf.list.two}", ApplicationParameter.OrganizationUDFListLabelTwo.ToString()),
            ("{custom.organization.udf.list.three}", ApplicationParameter.OrganizationUDFListLabelThree.ToString()),
            ("{custom.organization.udf.list.four}", ApplicationParameter.OrganizationUDFListLabelFour.ToString()),
            ("{custom.organization.udf.list.five}", ApplicationParameter.OrganizationUDFListLabelFive.ToString()),
            ("{custom.organization.udf.text.one}", ApplicationParameter.OrganizationUDFTextLabelOne.ToString()),
            ("{custom.organization.udf.text.two}", ApplicationParameter.OrganizationUDFTextLabelTwo.ToString()),
            ("{custom.organization.udf.text.three}", ApplicationParameter.OrganizationUDFTextLabelThree.ToString()),
            ("{custom.organization.udf.text.four}", ApplicationParameter.OrganizationUDFTextLabelFour.ToString()),
            ("{custom.organization.udf.text.five}", ApplicationParameter.OrganizationUDFTextLabelFive.ToString()),
            ("{custom.organization.udf.date.one}", ApplicationParameter.OrganizationUDFDateLabelOne.ToString()),
            ("{custom.organization.udf.date.two}", ApplicationParameter.OrganizationUDFDateLabelTwo.ToString()),
            ("{custom.user.udf.text.one}", ApplicationParameter.UsersUDFLabelText1.ToString()),
            ("{custom.user.udf.text.two}", ApplicationParameter.UsersUDFLabelText2.ToString()),
            ("{custom.user.udf.text.three}", ApplicationParameter.UsersUDFLabelText3.ToString()),
            ("{custom.user.udf.date}", ApplicationParameter.UsersUDFLabelDate1.ToString()),
            ("{custom.user.udf.list.one}", ApplicationParameter.UsersUDFLabelList1.ToString()),
            ("{custom.user.udf.list.two}", ApplicationParameter.UsersUDFLabelList2.ToString()),
            ("{custom.user.udf.list.three}", ApplicationParameter.UsersUDFLabelList3.ToString()),
            ("{custom.submitter.label}", ApplicationParameter.SubmitterLabel.ToString()),
        };

        public LabelTranslator(
            IApplicationParameterInteractor applicationParameters,
            ISpecialFunctionRepository specialFunctionRepository)
        {
            _applicationParameters = applicationParameters;
            _specialFunctionRepository = specialFunctionRepository;
        }

        /// <summary>
        /// Throws InvalidOperationException if SetupTranslations has not finished first. Setup
        /// happens asynchronously, while translation stays synchronous and works from the cached
        /// dictionary.
        /// </summary>
        public string TranslateLabels(string input)
        {
            if (_replacements is null)
            {
                throw new System.InvalidOperationException("SetupTranslations was not called prior to TranslateLabels");
            }

            return ReplaceLabels(input, _replacements);
        }

        /// <summary>
        /// Returns at once once replacements are cached, so repeated calls do not query the
        /// repository again.
        /// </summary>
        public async Task SetupTranslations()
        {
            if (_replacements is not null)
            {
                return;
            }

            _replacements = await GetReplacements();
        }

        /// <summary>
        /// The special-function labels live outside the application parameters, so they are fetched
        /// separately and merged in under fixed keys.
        /// </summary>
        private async Task<IReadOnlyDictionary<string, string>> GetReplacements()
        {
            SpecialFunctionLabels specialFunctionLabels = await _specialFunctionRepository.GetSpecialFunctionLabels();

            // Union drops only pairs where both key and value repeat. If an application parameter
            // shares a key such as "SpecialFunction1Label" but has a different value, ToDictionary
            // throws an ArgumentException for the duplicate key.
            return _applicationParameters.CurrentlyDefinedApplicationParameters
                .Select(p => (p.Key, p.Value))
                .Union(
                [
                    ("SpecialFunctionTableLabel", specialFunctionLabels.TableLabel),
                    ("SpecialFunction1Label", specialFunctionLabels.Field1Label),
                    ("SpecialFunction2Label", specialFunctionLabels.Field2Label),
                    ("SpecialFunction3Label", specialFunctionLabels.Field3Label),
                    ("SpecialFunction4Label", specialFunctionLabels.Field4Label),
                    ("SpecialFunction5Label", specialFunctionLabels.Field5Label),
                ])
                .ToDictionary(p => p.Item1, p => p.Item2);
        }

        /// <summary>
        /// Aggregate passes the text through each mapping in turn, feeding each step's output into
        /// the next replacement. For example, "New {Custom.Issue.Label}" with IssueLabel "Ticket"
        /// becomes "New Ticket", because of IgnoreCase. When a key has no value, the placeholder
        /// itself is passed as the default, so that placeholder is replaced by its own text.
        /// </summary>
        private string ReplaceLabels(string input, IReadOnlyDictionary<string, string> replacements)
        {
            return _labelParameterMapping
                .Aggregate(input, (current, replacement) =>
                    Regex.Replace(
                        current,
                        replacement.Item1,
                        StringAsHtml.Decode(replacements.ValueForKeyOrDefault(replacement.Item2, replacement.Item1)),
                        RegexOptions.IgnoreCase));
        }
    }
}
