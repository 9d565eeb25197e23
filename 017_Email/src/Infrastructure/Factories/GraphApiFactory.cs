using System;
using System.Net.Http;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.O365;
using Obverel.Services.Email.Common.Interactors.O365.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Common.Infrastructure.Factories
{
    public class GraphApiFactory : IGraphApiFactory
    {
        private readonly ILogger<GraphApiInteractor> _logger;
        private readonly IGraphServiceClientFactory _graphServiceClientFactory;

        public GraphApiFactory(ILogger<GraphApiInteractor> logger, IGraphServiceClientFactory graphServiceClientFactory)
        {
            _logger = logger;
            _graphServiceClientFactory = graphServiceClientFactory;
        }

        public IGraphApiInteractor GetGraphApiInteractorForApplicationId(Guid? office365ApplicationId)
        {
            return new GraphApiInteractor(_logger, _graphServiceClientFactory, office365ApplicationId);
        }
    }
}
