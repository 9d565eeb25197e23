/*
 * Plain internal holder bundling an issue type, its issue form, a set of user-defined field
 * definitions and the application feature state into one object.
 */
using System.Collections.Generic;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.IssueForm
{
    internal class CommonTemplateData
    {
        public ViewIssueType IssueType { get; set; }
        public ViewIssueForm IssueForm { get; set; }
        public IEnumerable<UdfDefinition> UdfDefinitions { get; set; }
        public ApplicationFeatureState FeatureState { get; set; }
    }
}
