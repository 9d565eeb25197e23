namespace Obverel.Domain.Models.User;

// Declared in value order, each name the other parts use right after the stored name it stands for, so that
// ToString() keeps answering with the stored name.
public enum HomePage
{
    /// <summary>
    /// Starts at 1; default(HomePage) is 0 and names no page.
    /// </summary>
    IssueHub = 1,
    HOME = IssueHub,
    SubmittedIssues = IssueHub,
    OpenIssues = IssueHub,
    IssuesInQueue = IssueHub,
    MyIssues = IssueHub,
    IssueSubmit = 2,
    FindSubmitIssue = IssueSubmit,
    LogIssue = IssueSubmit,
    IssueSearch = 3,
    ViewIssueSearch = IssueSearch,
    /// <summary>
    /// Values 4, 10 and 11 are unassigned; casting them gives an unnamed HomePage.
    /// </summary>
    Calendar = 5,
    IssueHubCalendar = Calendar,
    KnowledgeBase = 6,
    KBSearch = KnowledgeBase,
    KBArticles = KnowledgeBase,
    Projects = 7,
    ViewMyProjects = Projects,
    Reports = 8,
    ViewReports = Reports,
    Dashboard = 9,
    CMDashboard = Dashboard,
    ProjectSummary = 12,
    ViewProjectSummary = ProjectSummary,
}
