/*
 * Holds one agent row for a licensing compliance list: identity, contact, primary organization,
 * last login date and admin flag.
 */
using System;

namespace Obverel.Domain.Models.Licensing
{
    public class AgentForCompliance
    {
        public int Iid { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string PrimaryOrganizationName { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public bool IsSysAdmin { get; set; }
    }
}
