/*
 * Adds a private feature state field to the generic advanced filter validator for issue filters.
 */
using FluentValidation;
using Humanizer;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.LookupTable;

namespace Obverel.Domain.Business.Issues.Search.Validators
{
    public partial class AdvancedIssueFilterValidator : AdvancedFilterValidator<AdvancedIssueFilter>
    {
        /// <summary>
        /// Starts at the default value of FeatureState until assigned.
        /// </summary>
        private FeatureState _featureState;
    }
}
