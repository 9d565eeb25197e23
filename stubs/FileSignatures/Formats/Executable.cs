// Stand-in for the FileSignatures package (not served): a Windows/DOS executable ("MZ" header).
namespace FileSignatures.Formats;

public class Executable : FileFormat
{
    public Executable() : base(new byte[] { 0x4D, 0x5A }, "application/vnd.microsoft.portable-executable")
    {
    }
}
