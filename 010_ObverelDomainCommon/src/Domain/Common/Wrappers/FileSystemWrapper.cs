/*
 * Routes file reads, writes, deletes and zipping through one IFileSystemWrapper instance, with
 * each method passing straight to System.IO.
 */
using System;
using System.IO;
using System.IO.Compression;

using Obverel.Domain.Common.Wrappers.Interfaces;

namespace Obverel.Domain.Common.Wrappers
{
	public class FileSystemWrapper : IFileSystemWrapper
	{
		public async Task Save(Stream content, string path)
		{
			string outputPath = Path.GetDirectoryName(path);
			// Creating the directory first lets a save into a missing folder succeed, and it does
			// nothing if the folder already exists.
			Directory.CreateDirectory(outputPath);

			using FileStream targetStream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
			// Copying starts at the current position of content, and the CreateNew mode makes the
			// save throw if the file already exists.
			await content.CopyToAsync(targetStream);
		}

		public void Delete(string path)
		{
			File.Delete(path);
		}

		public byte[] GetZip(params string[] filePaths)
		{
			using var outputMemoryStream = new MemoryStream();
			using (var zipArchive = new ZipArchive(outputMemoryStream, ZipArchiveMode.Create))
			{
				foreach (var fileToAdd in filePaths)
				{
					// Entries are named by file name alone, so two paths ending in the same name
					// give duplicate entry names.
					var fileEntryName = Path.GetFileName(fileToAdd);
					zipArchive.CreateEntryFromFile(fileToAdd, fileEntryName);
				}
			}

			// ToArray runs after the archive is disposed, and disposing writes the zip's central
			// directory into the stream.
			return outputMemoryStream.ToArray();
		}

		public bool FileExists(string path)
		{
			bool fileExists = File.Exists(path);
			return fileExists;
		}

		public Stream GetFileStream(string path)
		{
			Stream fileStream = File.OpenRead(path);
			return fileStream;
		}

		public byte[] GetFileBytes(string path)
		{
			byte[] content = File.ReadAllBytes(path);
			return content;
		}
	}
}
