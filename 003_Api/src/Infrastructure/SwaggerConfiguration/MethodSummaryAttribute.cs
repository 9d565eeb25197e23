using System;
using ResourceManager = Obverel.Resources.Globalization.ApplicationResourceManager;

namespace Obverel.API.Infrastructure
{
    /// <summary>
    /// Provides a translated localized summary for display in the Obverel API explorer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodSummaryAttribute : Attribute
    {
        public readonly string Summary;

        /// <param name="summaryIdentifier">Specifies the resource identifier of the summary being applied as an attribute to an ApiController method.</param>
        public MethodSummaryAttribute(ResourceManager.ResourceString summaryIdentifier)
        {
            this.Summary = ResourceManager.GetResourceString(summaryIdentifier, ResourceManager.ApplicationResourceDeployment.ObverelSaaS);
        }
    }
}
