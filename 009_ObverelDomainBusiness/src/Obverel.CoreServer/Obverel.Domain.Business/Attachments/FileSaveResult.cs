namespace Obverel.Domain.Business.Attachments
{
    public class FileSaveResult
    {
        /// <summary>
        /// An empty value indicates that the image upload completed without error.
        /// </summary>
        public string Error { get; set; }
        public string Location { get; set; }
    }
}
