using System;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// The Properties of an Issue that represent the values to update for the bulk update action.
    /// </summary>
    public class UpdatedIssueValues
    {
        public DateTime? RequiredByDate { get; set; }

        public DateTime? TargetDate { get; set; }

        public int? ClassId { get; set; }

        public int? PriorityId { get; set; }

        /// <summary>
        /// Not nullable, unlike the other values, so it can't be left unset and reads false unless
        /// it is assigned.
        /// </summary>
        public bool ShouldCloseIssue { get; set; }

        public int? SubStatusId { get; set; }

        public int? NextActionedToIid { get; set; }

        public int? AssignedToIid { get; set; }

        public int? LocationIid { get; set; }
    }
}
