using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class DistributionListInteractor : IDistributionListInteractor
    {
        private readonly IIssueEmailDistributionRepository _issueEmailDistributionRepository;
        private readonly ILogger<DistributionListInteractor> _logger;
        
        public DistributionListInteractor(ILogger<DistributionListInteractor> logger,
            IIssueEmailDistributionRepository issueEmailDistributionRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _issueEmailDistributionRepository = issueEmailDistributionRepository
                ?? throw new ArgumentNullException(nameof(issueEmailDistributionRepository));
            _logger.LogExit();
        }

        /// <summary>Iterates through and checks that each of the users is on the distribution list for the specified issue number and if not adds them to the list.</summary>
        public async Task UpdateDistributionListWithUsers(IList<IemUser> users, int? issueNbr)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new {issueNbr, users});   
            foreach (var user in users)
            {
                // Check that the user is on the distribution list already.
                var userAlreadyOnDistribution = await _issueEmailDistributionRepository.IsUserAlreadyOnDistributionList(user.Id, issueNbr);
                if (!userAlreadyOnDistribution)
                {
                    await _issueEmailDistributionRepository.AddUserToDistributionList(user.Id, issueNbr);
                }
            }
            _logger.LogExit();
        }
    }
}
