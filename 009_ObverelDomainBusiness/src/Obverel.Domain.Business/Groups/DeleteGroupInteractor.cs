/*
 * Handles a delete request for a group number and returns that number as the response data on
 * success.
 */
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Groups
{
    public class DeleteGroupInteractor : IDeleteGroupInteractor
    {
        private readonly IUserRepository _userRepository;
        private readonly ILogger<DeleteGroupInteractor> _logger;
        public DeleteGroupInteractor(IUserRepository userRepository, ILogger<DeleteGroupInteractor> logger)
        {
            _userRepository = userRepository;
            _logger = logger;
        }

        public async Task<ServiceLayerResponse<int>> Delete(int groupNbr, string initiatingUserId)
        {
            try
            {
                // Passes the number and initiator id straight to IUserRepository.Delete; success
                // is reported whenever that call returns without throwing.
                await _userRepository.Delete(groupNbr, initiatingUserId);
                return new ServiceLayerResponse<int>().SetData(groupNbr);
            }
            catch (Exception ex)
            {
                // Any exception is logged with its detail and becomes a Failure info with a
                // generic message, so the caller gets a response instead of the exception.
                _logger.Error(ex, "Something went wrong deleting a group");
                return new ServiceLayerResponse<int>().AddInfo<Failure>(
                    $"Something went wrong."
                );
            }

        }
    }
}
