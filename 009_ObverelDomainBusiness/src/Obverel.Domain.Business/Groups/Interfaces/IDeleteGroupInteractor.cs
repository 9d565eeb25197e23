/*
 * Deletes by group number, with the user given as a plain string id; the response carries an
 * integer.
 */
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IDeleteGroupInteractor
{
    Task<ServiceLayerResponse<int>> Delete(int groupNbr, string initiatingUserId);
}
