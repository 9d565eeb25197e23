/*
 * Records one login attempt of a user, with its time and outcome.
 */
using System;

namespace Obverel.Domain.Models.User;

public class UsersLoginHistory
{
    public string UserID { get; set; }
    public DateTime LoginDate { get; set; }
    public bool LoginSuccess { get; set; }
}
