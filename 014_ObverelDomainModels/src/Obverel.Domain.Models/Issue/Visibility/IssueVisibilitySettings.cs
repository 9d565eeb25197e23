/*
 * Pairs a user's details with the feature-state flags in one settings object.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Models.Issue.Visibility
{
    public  class IssueVisibilitySettings
    {
        public UserDetails UserDetails { get; set; }
        public FeatureState FeatureVisibility { get; set; }
    }
}
