namespace Obverel.Domain.Models.User;

public enum HomePage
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
