/*
 * Passes a UserSpecificationSet straight to the injected IUserSpecificationSetImportDispatcher and
 * awaits it, so the import work and any exception it raises come from the dispatcher, with no
 * checks or state added here.
 */
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class ActiveDirectoryUserSpecificationSetImporter : IActiveDirectoryUserSpecificationSetImporter
	{
		private readonly IUserSpecificationSetImportDispatcher _userSpecificationSetImportDispatcher;

		public ActiveDirectoryUserSpecificationSetImporter(
			IUserSpecificationSetImportDispatcher userSpecificationSetImportDispatcher)
		{
			_userSpecificationSetImportDispatcher = userSpecificationSetImportDispatcher;
		}

		public async Task ImportUserSpecificationSetAsync(UserSpecificationSet userSpecificationSetToImport)
		{
			await _userSpecificationSetImportDispatcher.ImportUserSpecificationSetAsync(userSpecificationSetToImport);
		}
	}
}
