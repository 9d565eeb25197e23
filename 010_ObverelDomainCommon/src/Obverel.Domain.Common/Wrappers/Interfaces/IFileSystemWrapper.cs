/*
 * Puts file system calls behind an interface: saving a stream to a path, deleting, existence
 * checks, reading as a stream or bytes, and zipping files into bytes.
 */
using System.IO;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Wrappers.Interfaces
{
    public interface IFileSystemWrapper
    {
        Task Save(Stream content, string path);
        void Delete(string path);
        byte[] GetZip(params string[] filePaths);
        bool FileExists(string path);
        Stream GetFileStream(string path);
        byte[] GetFileBytes(string path);
    }
}
