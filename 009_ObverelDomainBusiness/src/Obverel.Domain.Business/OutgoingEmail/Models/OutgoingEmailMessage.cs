using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;

namespace Obverel.Domain.Business.OutgoingEmail.Models
{
	/// <summary>
	/// Defines the properties of an outgoing email message.
	/// </summary>
	public class OutgoingEmailMessage
	{
		/// <summary>
		/// Attachments is exposed as a sequence and inline attachments as a list, so only inline
		/// attachments can be added to in place.
		/// </summary>
		private IEnumerable<IAttachment> _attachments;
		private IList<IAttachment> _inlineAttachments;

		/// <summary>
		/// The Message ID.
		/// </summary>
		public int MessageID { get; set; }

		/// <summary>
		/// The email address that will receive the outgoing email.
		/// </summary>
		public string ToEmailAddress { get; set; }

		/// <summary>
		/// The subject of the email.
		/// </summary>
		public string Subject { get; set; }

		/// <summary>
		/// The body of the email. Should include any appropriate html.
		/// </summary>
		public string MessageBody { get; set; }

		/// <summary>
		/// Files to include as attachments. Will not be rendered in the email body.
		/// </summary>
		public IEnumerable<IAttachment> Attachments
		{
			// Never returns null, but the empty sequence is not stored. Assigning null is allowed
			// and reads back as empty.
			get => _attachments ?? Enumerable.Empty<IAttachment>();
			set => _attachments = value;
		}

		/// <summary>
		/// Inline attachments to be included in the message. Not applicable for downloadable documents.
		/// </summary>
		public IList<IAttachment> InlineAttachments
		{
			// Creates and keeps a list on first read so callers can Add directly. A null assigned
			// later is replaced on the next read.
			get => _inlineAttachments ?? (_inlineAttachments = new List<IAttachment>());
			set => _inlineAttachments = value;
		}

		/// <summary>
		/// The sender's email address of the outgoing email.
		/// </summary>
		public string EmailSenderAddress { get; set; }

		/// <summary>
		/// The sender's friendly display name.
		/// </summary>
		public string EmailSenderName { get; set; }

		/// <summary>
		/// Indicates if the message is high priority. This may help routing in some email service implementations.
		/// </summary>
		public bool IsHighPriority { get; set; }
		
		/// <summary>
		/// The workflow process id associated with the notification.
		/// </summary>
		public System.Guid? ProcessId { get; set; }
	}
}
