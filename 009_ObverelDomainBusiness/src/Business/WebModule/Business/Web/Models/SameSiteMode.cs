/*
 * Lists the SameSite cookie modes with fixed values zero to two, so None is the default value.
 */
namespace Obverel.Domain.Business.Web.Models;

public enum SameSiteMode
{
    None = 0,
    Lax = 1,
    Strict = 2
}
