/*
 * Flags uploaded attachments as high-risk, first by file extension and then by the content's
 * signature bytes. The constructor builds one format inspector from the formats found in this
 * assembly plus the library's defaults. That inspector is reused for every check.
 */
using FileSignatures;
using FileSignatures.Formats;
using Obverel.Domain.Business.Attachments.Formats;
using Obverel.Domain.Business.Attachments.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments;

public class AttachmentInspector : IAttachmentInspector
{
    private readonly IFileFormatInspector _inspector;
    private readonly ILogger<AttachmentInspector> _logger;

    /// <summary>
    /// Case-insensitive matching, so "SETUP.EXE" and "setup.exe" are both caught by the extension
    /// pass.
    /// </summary>
    private readonly HashSet<string> _highRiskFileTypes = new(StringComparer.InvariantCultureIgnoreCase)
    {
        // Windows Types
        ".exe", ".msi", ".dll", ".com",

        // Scripts
        ".ps1", ".psm1", ".bat", ".sh", ".js", ".vbs", ".cmd"
    };

    public AttachmentInspector(ILogger<AttachmentInspector> logger)
    {
        _logger = logger;
        // Passing true includes the library's built-in formats alongside the ones declared in this
        // assembly.
        var formats = FileFormatLocator.GetFormats(GetType().Assembly, true);
        _inspector = new FileFormatInspector(formats);
    }

    public bool IsHighRiskFile(FileAttachment attachment)
    {
        // Empty or missing content is reported as not high-risk before any check, even for a name
        // such as "run.exe".
        if (attachment?.Content == null || attachment.Content.Length == 0)
            return false;

        try
        {
            // 1. Check Extension (Naive but fast first-pass)
            var extension = Path.GetExtension(attachment.FileName);
            // When the extension matches, the method returns at once and the content is never
            // inspected.
            if (_highRiskFileTypes.Contains(extension))
            {
                _logger.LogWarning("High-risk file detected: {FileName} has a high-risk extension {Extension}.", attachment.FileName, extension);
                return true;
            }

            // 2. Check Magic Bytes (Deep Inspection)
            var format = _inspector.DetermineFileFormat(attachment.Content);
            // Only Windows executables, ELF and the four Mach-O variants count as high-risk. Any
            // other detected format, or none, falls through to false.
            switch (format)
            {
                case Executable:
                    _logger.LogWarning("High-risk file detected: {FileName} is an executable.", attachment.FileName);
                    return true;
                case Elf:
                    _logger.LogWarning("High-risk file detected: {FileName} is an ELF executable.", attachment.FileName);
                    return true;
                case MachO or MachO64 or MachOLittleEndian or MachOLittleEndian64:
                    _logger.LogWarning("High-risk file detected: {FileName} is a MachO file.", attachment.FileName);
                    return true;
            }
        }
        catch (Exception ex)
        {
            // Inspection errors are logged and the file is treated as not high-risk.
            _logger.LogError(ex, "Error determining file format for attachment {FileName}", attachment.FileName);
        }

        return false;
    }
}
