/*
 * Immutable pairing of a raw mapping string with the value it resolved to, generic over the
 * resolved type; ResolvableActiveDirectoryUser uses it with int? and string.
 */
using System.Collections.Concurrent;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.Licensing;


namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public class MappedActiveDirectoryProperty<TValue>
	{
		private readonly string _mappingValue;
		private readonly TValue _resolvedValue;

		public string MappingValue => _mappingValue;
		public TValue ResolvedValue => _resolvedValue;

		public MappedActiveDirectoryProperty(string mappingValue, TValue resolvedValue)
		{
			_mappingValue = mappingValue;
			_resolvedValue = resolvedValue;
		}

	}
}
