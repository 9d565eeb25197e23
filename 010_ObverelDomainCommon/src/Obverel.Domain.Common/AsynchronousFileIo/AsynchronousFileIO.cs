/*
 * Static helpers that read whole files into bytes or text, write bytes or text to files, and copy
 * between files and streams, all through FileStreams opened for asynchronous I/O with a 4096-byte
 * buffer. The public methods are thin wrappers: reads go through helpers that first check that the
 * file exists and throw a FileNotFoundException with a localized message, then pull the file in
 * 4096-byte chunks. Text writes are encoded to bytes and share the byte-writing helper. Writes
 * default to FileMode.CreateNew, which fails if the file already exists unless the caller passes
 * another mode.
 */
using Obverel.Resources.Globalization;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.AsynchronousFileIo
{
    using Encoding = System.Text.Encoding;

    public class AsynchronousFileIO
    {
        /// <summary>
        /// Used both as the FileStream buffer size and as the chunk size for each ReadAsync; the
        /// decoder's char array is sized from it too.
        /// </summary>
        private const int _defaultFileBufferSize = 4096;
        /// <summary>
        /// This is a shared, writable static, so changing it affects every later ReadTextFileAsync
        /// call that passes no encoding.
        /// </summary>
        public static Encoding DefaultTextFileEncoding = Encoding.UTF8;

        private static async Task WriteBytesToFileHelperAsync(string filePath, byte[] fileContent, FileMode fileMode = FileMode.CreateNew)
        {
            // Null content returns without opening a stream, so no file is created. An empty array
            // still creates a zero-length file.
            if (fileContent != null)
            {
                // FileShare.None blocks other readers and writers until the write finishes; the
                // final true opens the stream for asynchronous I/O.
                using (FileStream targetStream = new FileStream(filePath, fileMode, FileAccess.Write, FileShare.None, _defaultFileBufferSize, true))
                {
                    // Bubble up exception
                    await targetStream.WriteAsync(fileContent, 0, fileContent.Length);
                }
            }
        }

        private static async Task<string> ReadTextFromFileHelperAsync(string filePath, Encoding encoding)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(message: ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.FileNotFound, ApplicationResourceManager.ApplicationResourceDeployment.API), fileName: filePath);
            }

            byte[] buffer;
            int hold;
            StringBuilder fileContents;

            using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, _defaultFileBufferSize, true))
            {
                buffer = new byte[_defaultFileBufferSize];
                // The capacity is set to the byte length; the StringBuilder grows if the file
                // decodes to more characters.
                fileContents = new StringBuilder((int)sourceStream.Length);
                // The decoder keeps state between chunks, so a multi-byte character split across
                // two 4096-byte reads still decodes correctly while flush is false.
                Decoder decoder = encoding.GetDecoder();
                // This is sized to the most characters a full buffer can produce, so GetChars
                // cannot overrun it; for UTF-8 that is 4097.
                char[] chars = new char[encoding.GetMaxCharCount(_defaultFileBufferSize)];
                while ((hold = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                {
                    fileContents.Append(chars, 0, decoder.GetChars(buffer, 0, hold, chars, 0, false));
                }
                // The final flushing call emits any bytes still held by the decoder. For an empty
                // file the loop never runs, and the result is an empty string.
                fileContents.Append(chars, 0, decoder.GetChars(buffer, 0, 0, chars, 0, true));
            }

            return fileContents.ToString();
        }

        private static async Task<Byte[]> ReadBytesFromFileHelperAsync(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(message: ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.FileNotFound, ApplicationResourceManager.ApplicationResourceDeployment.API), fileName: filePath);
            }

            byte[] buffer;
            int hold;
            byte[] fileContent;

            using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, _defaultFileBufferSize, true))
            {
                buffer = new byte[_defaultFileBufferSize];
                // FileShare.Read stops others from writing while the file is open, so the length
                // read here stays valid. For example, a 10000-byte file arrives as 4096, 4096 and
                // 1808 bytes, copied at offsets 0, 4096 and 8192.
                fileContent = new byte[sourceStream.Length];
                int fileContentIndex = 0;

                while ((hold = await sourceStream.ReadAsync(buffer, 0, buffer.Length)) != 0)
                {
                    Buffer.BlockCopy(buffer, 0, fileContent, fileContentIndex, hold);
                    fileContentIndex += hold;
                }
            }

            return fileContent;
        }

        public static async Task ReadFromFileIntoStreamAsync(string filePath, Stream targetStream)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException(message: ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.FileNotFound, ApplicationResourceManager.ApplicationResourceDeployment.API), fileName: filePath);
            }

            // The caller owns targetStream: it is not disposed and is left positioned after the
            // copied bytes.
            using (FileStream sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, _defaultFileBufferSize, true))
            {
                // Bubble up exception
                await sourceStream.CopyToAsync(targetStream);
            }
        }

        public static async Task WriteFromStreamIntoFileAsync(string filePath, Stream sourceStream, FileMode fileMode = FileMode.CreateNew)
        {
            // Copies from sourceStream's current position to its end. The source stays open; only
            // the file stream is disposed.
            using (FileStream targetStream = new FileStream(filePath, fileMode, FileAccess.Write, FileShare.None, _defaultFileBufferSize, true))
            {
                // Bubble up exception
                await sourceStream.CopyToAsync(targetStream);
            }
        }

        /// <summary>
        /// WARNING: This returns the entire file contents, so should only be used with small file sizes.
        /// </summary>
        /// <param name="filePath">The full absolute path to the file of use.</param>
        /// <returns>A task of type byte array representing the file contents.</returns>
        public static async Task<Byte[]> ReadBytesFromFileAsync(string filePath)
        {
            return await ReadBytesFromFileHelperAsync(filePath);
        }

        public static async Task WriteBytesToFileAsync(string filePath, byte[] fileContent, FileMode fileMode = FileMode.CreateNew)
        {
            await WriteBytesToFileHelperAsync(filePath, fileContent, fileMode);
        }

        public static async Task WriteBytesToFileWithDirectoryCreateAsync(string filePath, byte[] fileContent, FileMode fileMode = FileMode.CreateNew)
        {
            // The directory is created before the write, so it remains even if the write then
            // fails.
            CreateDirectoryForFilePath(filePath);
            await WriteBytesToFileAsync(filePath, fileContent, fileMode);
        }

        /// <summary>
        /// WARNING: This returns the entire file contents, so should only be used with small file sizes.
        /// </summary>
        /// <param name="filePath">The full absolute path to the file of use.</param>
        /// <param name="encoding">The string encoding to use to when converting the bytes to a string.</param>
        /// <returns>A task of type string representing the file contents.</returns>
        public static async Task<string> ReadTextFileAsync(string filePath, Encoding encoding = null)
        {
            encoding = encoding ?? DefaultTextFileEncoding;
            return await ReadTextFromFileHelperAsync(filePath, encoding);
        }

        public static async Task WriteTextFileAsync(string filePath, string fileContent, Encoding encoding, FileMode fileMode = FileMode.CreateNew)
        {
            // Encoding.GetBytes emits no preamble, so the file gets no byte order mark even with
            // UTF-8.
            var fileContentBytes = encoding.GetBytes(fileContent);
            await WriteBytesToFileHelperAsync(filePath, fileContentBytes, fileMode);
        }

        public static async Task WriteTextFileWithDirectoryCreateAsync(string filePath, string fileContent, Encoding encoding, FileMode fileMode = FileMode.CreateNew)
        {
            CreateDirectoryForFilePath(filePath);
            await WriteTextFileAsync(filePath, fileContent, encoding, fileMode);
        }

        /// <summary>
        /// Checks the file existence based on filepath
        /// </summary>
        /// <param name="filePath">Path to the file on file system.</param>
        public static async Task<bool> FileExistsAsync(string filePath)
        {
            // A whitespace-only path also throws ArgumentNullException here, not only null.
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentNullException(nameof(filePath));

            // Runs the synchronous File.Exists on a thread-pool thread.
            return await Task.Run(() => File.Exists(filePath));
        }

        public static void CreateDirectoryForFilePath(string filePath)
        {
            // A null or whitespace path does nothing. Directory is null for a root path, and
            // Create does nothing if the folder already exists.
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                var fileInfo = new FileInfo(filePath);
                if (fileInfo.Directory != null)
                {
                    // Create directory if it does not exist
                    fileInfo.Directory.Create();
                }
            }
        }
    }
}
