/*
 * Builds a Microsoft Graph client asynchronously for an optional Office 365 application id.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Graph;

namespace Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;

public interface IGraphServiceClientFactory
{
    Task<GraphServiceClient> CreateClient(Guid? office365ApplicationId);
}
