/*
 * Turns one issue's task availability into a compact XML string: a Tasks root holding one Task
 * element per row, or <Tasks /> when the issue has no tasks.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks
{
    public static class IssueTasksRepositoryExtensions
    {
        public static async Task<string> GetTaskAvailabilitiesAsXmlString(this IIssueTasksRepository repository, int issueIid)
        {
            var issueTasksAvailabilityList = (await repository.GetTasksAvailability(issueIid)).ToList();

            if (!issueTasksAvailabilityList.Any())
            {
                return "<Tasks />";
            }

            // AssignedToIid is left out when it has no value, because XElement skips null content;
            // IssuesTasksID and IsTaskAvailable are always written.
            var xml = new XElement("Tasks",
                issueTasksAvailabilityList.Select(task => new XElement("Task",
                        new XElement("IssuesTasksID", task.IssuesTasksID),
                        task.AssignedToIid.HasValue ? new XElement("AssignedToIid", task.AssignedToIid.Value) : null,
                        new XElement("IsTaskAvailable", task.IsTaskAvailable)
                    )
                )
            );

            // Disabling formatting keeps the string on one line with no indentation.
            return xml.ToString(SaveOptions.DisableFormatting);
        }
    }
} 
