// Stand-in for the FileSignatures package (not served): a file format known by the bytes it starts with.
namespace FileSignatures;

public abstract class FileFormat
{
    protected FileFormat(byte[] signature, string mediaType)
    {
        Signature = signature ?? throw new ArgumentNullException(nameof(signature));
        MediaType = mediaType;
    }

    public IReadOnlyList<byte> Signature { get; }

    public string MediaType { get; }

    /// <summary>True when <paramref name="header"/> starts with this format's signature.</summary>
    public virtual bool IsMatch(ReadOnlySpan<byte> header) =>
        header.Length >= Signature.Count && header[..Signature.Count].SequenceEqual(Signature.ToArray());
}
