/*
 * Import record that links a user id to a primary organization and sets two permissions for that
 * membership.
 */
#nullable enable

namespace Obverel.Domain.Models.User.Import
{
    public class PrimaryOrganizationMembership
    {
        public PrimaryOrganizationMembership() { }

        public PrimaryOrganizationMembership(string userID, int primaryOrganizationID)
        {
            UserID = userID;
            OrganizationID = primaryOrganizationID;
        }

        public string UserID { get; set; }
        public int OrganizationID { get; set; }
        /// <summary>
        /// Both flags default to true, and neither constructor changes them.
        /// </summary>
        public bool AllowIssueEditing { get; set; } = true;
        public bool CanViewUsers { get; set; } = true;
    }
}
