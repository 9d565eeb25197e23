/*
 * Declares file storage for attachments, logos, embedded images and billing exports. Save methods
 * take a content stream and the original file name and return a string. Lookups take a stored file
 * name and produce a path, a stream, a byte array or an ImageSharp thumbnail.
 */
using SixLabors.ImageSharp;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IAttachmentStorage {
    Task<string> SaveEmbeddedImage(Stream content, string originalFileName);

    Task<string> SaveAttachment(Stream content, string originalFileName);

    Task<string> SaveUserPhotoAttachment(Stream content, string originalFileName);

    Task<string> SaveTrakPCAttachment(Stream content, string originalFileName);

    Task<string> SaveKBAttachment(Stream content, string originalFileName);

    Task<string> SaveSurveyAttachment(Stream content, string originalFileName);

    /// <summary>
    /// The generic Save is routed by SaveLocation, which has two values.
    /// </summary>
    Task<string> Save(Stream content, string originalFileName, SaveLocation saveLocation);

    void DeleteAttachment(string filename);

    string GetPathToAttachment(string fileName);

    string GetPathToLogo(string fileName);

    /// <summary>
    /// Width and height default to -1 when the caller gives no size.
    /// </summary>
    Image GetAttachmentAsThumbnail(
        string originalFileName, string fileName, int width = -1, int height = -1);

    byte[] GetLogoBytes(string fileName);

    Stream GetAttachment(string fileName);

    string GetPathToEmbeddedImage(string fileName);

    Stream GetEmbeddedImage(string fileName);

    string GetPathToBillingExport(string fileName);

    Stream GetBillingExport(string fileName);
}

/// <summary>
/// These are the targets the generic Save overload accepts: Logos and UserPhotos.
/// </summary>
public enum SaveLocation {
    Logos,
    UserPhotos
}
