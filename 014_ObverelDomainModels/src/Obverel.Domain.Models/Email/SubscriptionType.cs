/*
 * Subscription kinds with fixed numbers 0 to 15; Unknown is 0, so an unset value reads as Unknown.
 */
namespace Obverel.Domain.Models.Email
{
    public enum SubscriptionType : int
    {
        Unknown = 0,
        Default = 1,
        Issue = 2,
        Department = 3,
        Organization = 4,
        IssueType = 5,
        IssueSubType = 6,
        IssueSubType2 = 7,
        IssueSubType3 = 8,
        IssueSubType4 = 9,
        Priority = 10,
        Location = 11,
        SpecFunc = 12,
        SLA = 13,
        Project = 14,
        EscalationRule = 15
    }
}
