/*
 * Splits one mixed list of Active Directory mapping records into typed views, one per mapping
 * kind. It bundles those views with a parameter id and a separate set of user field mappings. The
 * constructor copies the incoming sequence into a list once. Each property then exposes an OfType
 * filter over that list, so readers see only records whose runtime type is, or derives from, the
 * requested mapping class. The interface lets consumers read these views without depending on how
 * they are built.
 */
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
	public interface IActiveDirectoryMappingContainer
	{
		   int AdParameterId { get; }
		   IEnumerable<DepartmentActiveDirectoryMapping> DepartmentActiveDirectoryMappingSet { get; }
		   IEnumerable<UserTemplateActiveDirectoryMapping> UserTemplateActiveDirectoryMappingSet { get; }
		   IEnumerable<HomePageActiveDirectoryMapping> HomePageActiveDirectoryMappingSet { get; }
		   IEnumerable<RedirectToUrlActiveDirectoryMapping> RedirectToUrlActiveDirectoryMappingSet { get; }
		   IEnumerable<ListFormatActiveDirectoryMapping> ListFormatActiveDirectoryMappingSet { get; }
		   IEnumerable<LocationActiveDirectoryMapping> LocationActiveDirectoryMappingSet { get; }
		   IEnumerable<OrganizationActiveDirectoryMapping> OrganizationActiveDirectoryMappingSet { get; }
		   IEnumerable<TimeZoneActiveDirectoryMapping> TimeZoneActiveDirectoryMappingSet { get; }
		   IEnumerable<ViewActiveDirectoryUserMapping> UserFieldsMappingSet { get; }
	}
}

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public class ActiveDirectoryMappingContainer : IActiveDirectoryMappingContainer
	{
		private readonly int   _adParameterId;
		private readonly IEnumerable<DepartmentActiveDirectoryMapping>  _departmentActiveDirectoryMappingSet;
		private readonly IEnumerable<UserTemplateActiveDirectoryMapping>  _userTemplateActiveDirectoryMappingSet;
		private readonly IEnumerable<LocationActiveDirectoryMapping>   _locationActiveDirectoryMappingSet;
		private readonly IEnumerable<OrganizationActiveDirectoryMapping>   _organizationActiveDirectoryMappingSet;
		private readonly IEnumerable<TimeZoneActiveDirectoryMapping>      _timeZoneActiveDirectoryMappingSet;
		private readonly IEnumerable<HomePageActiveDirectoryMapping>  _homePageActiveDirectoryMappingSet;
		private readonly IEnumerable<RedirectToUrlActiveDirectoryMapping>  _redirectToUrlActiveDirectoryMappingSet;
		private readonly IEnumerable<ListFormatActiveDirectoryMapping>  _listFormatActiveDirectoryMappingSet;
		private readonly IEnumerable<ViewActiveDirectoryUserMapping> _userFieldsMappingSet;

		/// <summary>
		/// Each property returns its stored view unchanged, and enumerating a view costs one pass
		/// over the snapshot list.
		/// </summary>
		public int    AdParameterId => _adParameterId;
		public IEnumerable<DepartmentActiveDirectoryMapping>  DepartmentActiveDirectoryMappingSet => _departmentActiveDirectoryMappingSet;
		public IEnumerable<UserTemplateActiveDirectoryMapping>  UserTemplateActiveDirectoryMappingSet => _userTemplateActiveDirectoryMappingSet;
		public IEnumerable<HomePageActiveDirectoryMapping>  HomePageActiveDirectoryMappingSet => _homePageActiveDirectoryMappingSet;
		public IEnumerable<RedirectToUrlActiveDirectoryMapping>  RedirectToUrlActiveDirectoryMappingSet => _redirectToUrlActiveDirectoryMappingSet;
		public IEnumerable<ListFormatActiveDirectoryMapping>  ListFormatActiveDirectoryMappingSet => _listFormatActiveDirectoryMappingSet;
		public IEnumerable<LocationActiveDirectoryMapping>  LocationActiveDirectoryMappingSet => _locationActiveDirectoryMappingSet;
		public IEnumerable<OrganizationActiveDirectoryMapping>  OrganizationActiveDirectoryMappingSet => _organizationActiveDirectoryMappingSet;
		public IEnumerable<TimeZoneActiveDirectoryMapping>  TimeZoneActiveDirectoryMappingSet => _timeZoneActiveDirectoryMappingSet;
		public IEnumerable<ViewActiveDirectoryUserMapping> UserFieldsMappingSet => _userFieldsMappingSet;

		public ActiveDirectoryMappingContainer(int adParameterId, IEnumerable<ActiveDirectoryMapping> activeDirectoryMappingSet, IEnumerable<ViewActiveDirectoryUserMapping> userFieldsMappingSet)
		{
			_adParameterId = adParameterId;
			// The user field mappings are kept exactly as the caller passed them, with no copy or
			// filtering, so they take no part in the typed split below.
			_userFieldsMappingSet = userFieldsMappingSet;

			// ToList takes a private snapshot, so the source is enumerated once and later changes
			// to it do not reach the views. The OfType queries below are deferred, so every read
			// of a property filters this list again. Example: two DepartmentActiveDirectoryMapping
			// records and one LocationActiveDirectoryMapping give two items from
			// DepartmentActiveDirectoryMappingSet, one from LocationActiveDirectoryMappingSet and
			// none from the other sets.
			var fullActiveDirectoryMappingSet = activeDirectoryMappingSet.EmptyEnumerableIfNull().ToList();
			// A record whose type matches none of the eight classes below stays in the list but
			// appears in no property.
			_departmentActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<DepartmentActiveDirectoryMapping>();
			_homePageActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<HomePageActiveDirectoryMapping>();
			_redirectToUrlActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<RedirectToUrlActiveDirectoryMapping>();
			_listFormatActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<ListFormatActiveDirectoryMapping>();
			_locationActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<LocationActiveDirectoryMapping>();
			_organizationActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<OrganizationActiveDirectoryMapping>();
			_timeZoneActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<TimeZoneActiveDirectoryMapping>();
			_userTemplateActiveDirectoryMappingSet = fullActiveDirectoryMappingSet.OfType<UserTemplateActiveDirectoryMapping>();
		}
	}

}
