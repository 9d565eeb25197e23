namespace Obverel.ApiV2.Site.Models.DTO.Users.Enums
{
    /// <summary>
    /// Determines what type of home page a user will see when logging in.
    /// </summary>
    public enum HomePageDTO
    {
        Calendar = 5,
        Dashboard = 9,
        IssueHub = 1,
        KnowledgeBase = 6,
        ProjectSummary = 12,
        Projects = 7,
        Reports = 8,
        IssueSearch = 3,
        IssueSubmit = 2
    }
}
