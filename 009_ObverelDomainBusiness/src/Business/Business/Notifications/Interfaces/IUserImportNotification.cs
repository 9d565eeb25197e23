/*
 * Declares user import hooks: AD imports pass the specification set, while ADFS imports pass IDs
 * of users with licensing errors.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Notifications.Interfaces;

public interface IUserImportNotification
{
    Task OnUserAdImport(UserSpecificationSet userSpecificationSet);

    Task OnUserAdfsImport(IList<string> userIdsWithLicensingErrors);

    Task OnUserAdLoginImport(UserSpecificationSet userSpecificationSet);

    Task OnUserAdfsLoginImport(IList<string> userIdsWithLicensingErrors);
}
