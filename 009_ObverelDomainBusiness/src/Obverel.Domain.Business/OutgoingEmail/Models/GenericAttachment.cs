using Obverel.Domain.Business.OutgoingEmail.Interfaces;

namespace Obverel.Domain.Business.OutgoingEmail.Models
{
	/// <summary>
	/// A generic email attachment object.
	/// </summary>
	public class GenericAttachment : IAttachment
	{
		/// <summary>
		/// No check ties Contents to FullPath; either may be set or left null.
		/// </summary>
		public string DisplayFileName { get; set; }
		public string FullPath { get; set; }
		public byte[] Contents { get; set; }
	}
}
