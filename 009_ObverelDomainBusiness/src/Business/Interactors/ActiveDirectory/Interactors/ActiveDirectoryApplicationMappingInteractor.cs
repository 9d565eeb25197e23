/*
 * Builds the mapping container for an Active Directory connection. Template mappings of five kinds
 * come from the repository by category name. Per-user property rows are loaded once and projected
 * by AutoMapper into three further mapping types. These are paired with the user-defined field
 * mappings whose enabling parameter is set to "True". Tracing logs the call, then wraps container
 * construction and the user-defined field query in before and after steps.
 */
using AutoMapper;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.Business.ActiveDirectory.Interactors
{
	public class ActiveDirectoryApplicationMappingInteractor : IActiveDirectoryApplicationMappingInteractor
	{
		#region Fields
		private readonly IMapper _mapper;
		private readonly IActiveDirectoryMappingEntityRepository _activeDirectoryMappingEntityRepository;
		private readonly IActiveDirectoryUserMappingRepository _activeDirectoryUserMappingRepository;
		private readonly IParametersRepository _parameterRepository;
		private readonly ITracingInteractor _tracingInteractor;
		#endregion

		#region Constructor
		public ActiveDirectoryApplicationMappingInteractor(IActiveDirectoryMappingEntityRepository activeDirectoryMappingEntityRepository,
			IActiveDirectoryUserMappingRepository activeDirectoryUserMappingRepository,
			IParametersRepository parameterRepository,
			ITracingInteractor tracingInteractor,
			IMapper mapper)
		{
			_activeDirectoryMappingEntityRepository = activeDirectoryMappingEntityRepository;
			_activeDirectoryUserMappingRepository = activeDirectoryUserMappingRepository;
			_parameterRepository = parameterRepository;
			_tracingInteractor = tracingInteractor;
			_mapper = mapper;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Loads every user mapping (ReturnAll) and keeps one only if "UseUsersUDef" followed by
		/// its UserDefinedFieldId exactly matches an enabled parameter name. For example, field id
		/// 3 is kept only when a parameter named "UseUsersUDef3" was returned. The match is ordinal
		/// and case-sensitive. Where is lazy, so filtering happens when the container enumerates
		/// the result.
		/// </summary>
		private async Task<IEnumerable<ViewActiveDirectoryUserMapping>> ExecuteQueryToRetrieveUserDefinedFieldMappingSetAsync()
		{
			var activeUserDefinedFields = await RetrieveEnabledUserDefinedFields();

			var activeDirectoryUserMappings =
				await
					_activeDirectoryUserMappingRepository.Search(new ActiveDirectoryUserMappingFilter { ReturnAll = true });

			return
				activeDirectoryUserMappings.Items.Where(
					m => activeUserDefinedFields.Any(p => p.Equals("UseUsersUDef" + m.UserDefinedFieldId)));
		}

		private async Task<IEnumerable<string>> RetrieveEnabledUserDefinedFields()
		{
			// Passes the prefix and the required value "True" to the repository; only names
			// meeting both criteria come back.
			var userDefinedFields =
				await _parameterRepository.GetNamesContainingWithValuesEqualTo("UseUsersUDef", "True");

			return userDefinedFields;
		}
		#endregion

		#region Public Methods
		public async Task<IActiveDirectoryMappingContainer> GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(
			int activeDirectoryConnectionId)
		{
			// Writes a verbose trace with the connection id before any data is fetched.
			_tracingInteractor.WriteTraceEvent(
		"GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync called with activeDirectoryConnectionId = {0}",
		Globals.TraceEventID.CommonActiveDirectoryMessages, TraceEventType.Verbose,
		activeDirectoryConnectionId);
			// These mappings are fetched outside the traced function, so the before and after
			// trace steps cover only the user-defined field query and the container construction.
			var activeDirectoryMappings = await GetActiveDirectoryMappings(activeDirectoryConnectionId);
			return await this._tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () => new ActiveDirectoryMappingContainer(activeDirectoryConnectionId, activeDirectoryMappings, await this.ExecuteQueryToRetrieveUserDefinedFieldMappingSetAsync()), Globals.TraceEventID.CommonActiveDirectoryMessages);
		}

		/// <summary>
		/// Mappings are appended in a fixed order: Department, Attribute, Location, Organization
		/// and TimeZone templates, followed by the home page, redirect URL and list format
		/// projections.
		/// </summary>
		private async Task<List<ActiveDirectoryMapping>> GetActiveDirectoryMappings(int activeDirectoryConnectionId)
		{
			var activeDirectoryMappings = new List<ActiveDirectoryMapping>();
			// The string picks the template category in the repository; the type argument sets the
			// mapping class the rows come back as.
			activeDirectoryMappings.AddRange(await _activeDirectoryMappingEntityRepository.GetAdTemplatesAsync<DepartmentActiveDirectoryMapping>("Department", activeDirectoryConnectionId));
			activeDirectoryMappings.AddRange(await _activeDirectoryMappingEntityRepository.GetAdTemplatesAsync<UserTemplateActiveDirectoryMapping>("Attribute", activeDirectoryConnectionId));
			activeDirectoryMappings.AddRange(await _activeDirectoryMappingEntityRepository.GetAdTemplatesAsync<LocationActiveDirectoryMapping>("Location", activeDirectoryConnectionId));
			activeDirectoryMappings.AddRange(await _activeDirectoryMappingEntityRepository.GetAdTemplatesAsync<OrganizationActiveDirectoryMapping>("Organization", activeDirectoryConnectionId));
			activeDirectoryMappings.AddRange(await _activeDirectoryMappingEntityRepository.GetAdTemplatesAsync<TimeZoneActiveDirectoryMapping>("TimeZone", activeDirectoryConnectionId));
			// ToList materializes the rows once, so the three Map calls below reuse one result
			// instead of querying the repository three times.
			var userPropertiesMappings = (await _activeDirectoryMappingEntityRepository.GetAdUserPropertiesForAdParameterIdAsync(activeDirectoryConnectionId)).ToList();
			activeDirectoryMappings.AddRange(_mapper.Map<IEnumerable<UserPropertiesActiveDirectoryMapping>, List<HomePageActiveDirectoryMapping>>(userPropertiesMappings));
			activeDirectoryMappings.AddRange(_mapper.Map<IEnumerable<UserPropertiesActiveDirectoryMapping>, List<RedirectToUrlActiveDirectoryMapping>>(userPropertiesMappings));
			activeDirectoryMappings.AddRange(_mapper.Map<IEnumerable<UserPropertiesActiveDirectoryMapping>, List<ListFormatActiveDirectoryMapping>>(userPropertiesMappings));
			return activeDirectoryMappings;
		}
		#endregion
	}
}
