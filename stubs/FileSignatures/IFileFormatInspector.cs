// Stand-in for the FileSignatures package (not served): finds the format of a stream.
namespace FileSignatures;

public interface IFileFormatInspector
{
    /// <summary>The format whose signature the stream starts with, or null when none matches.</summary>
    FileFormat DetermineFileFormat(Stream stream);
}
