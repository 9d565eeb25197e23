using Obverel.Domain.Models.User;
using System.Collections.Generic;

namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	/// <summary>
	/// Constitutes a user specification set object and related mapped property objects.
	/// </summary>
	public class UserSpecificationSetAndMappedPropertySets
	{
		public UserSpecificationSetAndMappedPropertySets(UserSpecificationSet userSpecificationSet, IEnumerable<MappedActiveDirectoryProperty<string>> locationMappingSet, IEnumerable<MappedActiveDirectoryProperty<int?>> departmentMappingSet, IEnumerable<MappedActiveDirectoryProperty<int?>> organizationMappingSet, IEnumerable<MappedActiveDirectoryProperty<string>> templateMappingSet)
		{
			SpecificationSet = userSpecificationSet;
			LocationMappingSet = locationMappingSet;
			DepartmentMappingSet = departmentMappingSet;
			OrganizationMappingSet = organizationMappingSet;
			TemplateMappingSet = templateMappingSet;
		}

		/// <summary>
		/// Encapsulates the actual user specification set object.
		/// </summary>
		public UserSpecificationSet SpecificationSet { get; }

		/// <summary>
		/// Encapsulates the location mapping set homespun object.
		/// </summary>
		public IEnumerable<MappedActiveDirectoryProperty<string>> LocationMappingSet { get; }

		/// <summary>
		/// Encapsulates the department mapping set homespun object.
		/// </summary>
		public IEnumerable<MappedActiveDirectoryProperty<int?>> DepartmentMappingSet { get; }

		/// <summary>
		/// Encapsulates the organization mapping set homespun object.
		/// </summary>
		public IEnumerable<MappedActiveDirectoryProperty<int?>> OrganizationMappingSet { get; }

		/// <summary>
		/// Encapsulates the template mapping set object.
		/// </summary>
		public IEnumerable<MappedActiveDirectoryProperty<string>> TemplateMappingSet { get; }
	}
}
