/*
 * Message categories for license server models, numbered explicitly from 0 to 4.
 */
namespace Obverel.Domain.Business.Licensing.LicenseServer.Models;

public enum InformationType
{
    Information = 0,
    Warning = 1,
    Error = 2,
    Failure = 3,
    Validation = 4
}
