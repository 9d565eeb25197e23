namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// Common base of the repositories that write to the user log (logins, invalid login attempts).
    /// </summary>
    public interface IUserLog
    {
    }
}
