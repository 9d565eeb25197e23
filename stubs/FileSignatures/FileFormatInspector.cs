// Stand-in for the FileSignatures package (not served): reads the leading bytes of a stream and
// returns the known format with the longest matching signature.
namespace FileSignatures;

public class FileFormatInspector : IFileFormatInspector
{
    private readonly List<FileFormat> _formats;
    private readonly int _headerLength;

    public FileFormatInspector(IEnumerable<FileFormat> formats)
    {
        _formats = formats?.ToList() ?? throw new ArgumentNullException(nameof(formats));
        _headerLength = _formats.Count == 0 ? 0 : _formats.Max(f => f.Signature.Count);
    }

    public FileFormat DetermineFileFormat(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);
        var start = stream.CanSeek ? stream.Position : 0;
        var header = new byte[_headerLength];
        var read = 0;
        int n;
        while (read < header.Length && (n = stream.Read(header, read, header.Length - read)) > 0)
            read += n;
        if (stream.CanSeek)
            stream.Position = start;

        return _formats
            .Where(f => f.IsMatch(header.AsSpan(0, read)))
            .OrderByDescending(f => f.Signature.Count)
            .FirstOrDefault();
    }
}
