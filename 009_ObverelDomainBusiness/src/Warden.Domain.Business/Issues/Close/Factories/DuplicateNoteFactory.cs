/*
 * Builds private notes that record a duplicate-issue close, one for the parent issue and one for
 * the child. Each public method fills a DuplicateNoteTemplate with the translated issue label, the
 * context and the site URL. It then renders the parent or child text, translates labels in that
 * text, and wraps it in a Note stamped with the current time.
 */
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Issues.Close.Templates;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Models.Notes;

namespace Obverel.Domain.Business.Issues.Close.Factories
{
	/// <summary>
	/// Creates Parent and Child notes in the context of a duplicate Issue close operation.
	/// </summary>
	public class DuplicateNoteFactory : IDuplicateNoteFactory
	{
		private readonly ICachedLabelTranslator _labelTranslator;

		public DuplicateNoteFactory(ICachedLabelTranslator labelTranslator)
		{
			_labelTranslator = labelTranslator;
		}

		public Note CreateParentNote(
			DuplicateCloseNoteContext context,
			string initiatingUserId,
			string siteUrl,
			bool useHtml = true)
		{
			DuplicateNoteTemplate template = CreateTemplate(context, siteUrl);
			string noteTemplate = template.BuildParentNote(useHtml);
			// Translation runs twice: once on the issue label before the template is built, then
			// again over the whole rendered note text.
			string localizedNoteText = _labelTranslator.TranslateLabelsSync(noteTemplate);
			return CreateNoteBase(context.ParentIssueNumber, localizedNoteText, initiatingUserId, useHtml);
		}

		public Note CreateChildNote(
			DuplicateCloseNoteContext context,
			string initiatingUserId,
			string siteUrl,
			bool useHtml = true)
		{
			DuplicateNoteTemplate template = CreateTemplate(context, siteUrl);
			string noteTemplate = template.BuildChildNote(useHtml);
			string localizedNoteText = _labelTranslator.TranslateLabelsSync(noteTemplate);
			// Unlike CreateParentNote, this note is attached to the child issue number; both
			// methods otherwise share the same pipeline.
			return CreateNoteBase(context.ChildIssueNumber, localizedNoteText, initiatingUserId, useHtml);
		}

		private DuplicateNoteTemplate CreateTemplate(DuplicateCloseNoteContext context, string siteUrl)
		{
			string issueLabel = _labelTranslator.TranslateLabelsSync("{custom.issue.label}");
			return new DuplicateNoteTemplate(issueLabel, context, siteUrl);
		}

		private static Note CreateNoteBase(int issueNumber, string noteText, string initiatingUserId, bool useHtml)
		{
			// Reading the clock once keeps CreatedDate and the start and stop dates consistent;
			// start and stop are both today's local date with the time removed.
			var now = DateTime.Now;
			return new Note
			{
				IssueNumber = issueNumber,
				NoteText = noteText,
				IsDescription = false,
				IsPrivate = true,
				IsRichText = useHtml,
				CreatedBy = initiatingUserId,
				CreatedDate = now,
				StartDate = now.Date,
				StopDate = now.Date
			};
		}
	}
}
