/*
 * Extends Note with the Id of the note to update.
 */
using Obverel.Domain.Models.Contracts;

namespace Obverel.Domain.Models.Notes {
	public class UpdateNoteDto : Note {
		public int Id {get; set;}
	}
}
