using Obverel.Domain.Models.Contracts;

namespace Obverel.Domain.Models.Notes {
	public class GetNoteDto : Note {
		public int Id { get; set; }

		// Include the display names for the Modified By and Created By fields. This makes a lot of the view logic easier because the number will not matter for users.
		public string CreatedByDisplayName {get; set;}
		public string ModifiedByDisplayName { get; set;}
		/// <summary>
		/// Contract is null unless set; the ContractId it relates to comes from Note.
		/// </summary>
		public Contract Contract { get; set; }
	}
}
