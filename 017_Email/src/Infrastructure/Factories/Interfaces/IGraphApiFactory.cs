/*
 * Gives a Graph API interactor for an optional Office 365 application id.
 */
using System;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;

namespace Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;

public interface IGraphApiFactory
{
    IGraphApiInteractor GetGraphApiInteractorForApplicationId(Guid? office365ApplicationId);
}
