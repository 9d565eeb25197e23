/*
 * Immutable pair of a path string and a distinguished name, each stored exactly as passed to the
 * constructor.
 */
namespace Obverel.Domain.Business.ActiveDirectory.Models
{
	public class ActiveDirectoryNode
	{
		private readonly string _path;
		private readonly string _distinguishedName;

		public ActiveDirectoryNode(string path, string distinguishedName)
		{
			_path = path;
			_distinguishedName = distinguishedName;
		}

		public string Path => _path;
		public string DistinguishedName => _distinguishedName;
	}
}
