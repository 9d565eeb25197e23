/*
 * Pairs user and group ids with raw type numbers. The two properties cast those numbers to
 * User.UserType without checking that the value is defined.
 */
namespace Obverel.Domain.Models;

public class ViewUserAndGroupTypes
{
    public string? UserID { get; set; }
    public int UserTypeID { get; set; }
    public string? GroupID { get; set; }
    public int GroupUserTypeID { get; set; }

    public User.UserType UserType => (User.UserType)UserTypeID;
    public User.UserType GroupUserType => (User.UserType)GroupUserTypeID;
}
