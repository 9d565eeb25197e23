namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IAttachmentIOWrapper {
    /// <summary>
    /// Gets the full path to the folder where embedded images are stored.
    /// </summary>
    string GetEmbeddedImagesFolderPath();

    /// <summary>
    /// Gets the full path to the folder where embedded images uploaded via email are stored.
    /// </summary>
    string GetEmbeddedEmailImagesFolderPath();

    /// <summary>
    /// Gets the full path to the folder where attachments are stored.
    /// </summary>
    string GetAttachmentFolderPath();

    /// <summary>
    /// Gets the full path to the folder where survey attachments are stored.
    /// </summary>
    string GetSurveyAttachmentFolderPath();

    /// <summary>
    /// Gets the full path to the folder where dynamic files are stored.
    /// </summary>
    string GetDynamicFilesFolderPath();

    /// <summary>
    /// Gets the full path to the folder where scheduled report attachments are stored.
    /// </summary>
    string GetScheduledReportsFolderPath();

    /// <summary>
    /// Gets the full path to the folder where obverel_trak.ini are stored.
    /// </summary>
    string GetTrakPcFolderPath();
    /// <summary>
    /// Gets the full path to the folder where trakpcprogfiles.exe and other trak program files are stored.
    /// </summary>
    string GetTrakPcProgramFolderPath();

    string GetKBAttachmentFolderPath();

    string GetBillingFolderPath();

    string GetLogsFolderPath();
}

public interface IAttachmentInspector {
    bool IsHighRiskFile(FileAttachment attachment);
}
