/*
 * Describes a file attached to a survey response item. It holds the survey, response and item
 * keys, the stored and original file names, the creator, the creation date and the size in
 * kilobytes.
 */
namespace Obverel.Domain.Models.Surveys;

public class SurveyAttachment
{
    public int SurveyId { get; set; }
    public int ResponseId { get; set; }
    public int ItemId { get; set; }
    public string FileName { get; set; }
    public string OriginalFileName { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public long FileSizeInKb { get; set; }
}
