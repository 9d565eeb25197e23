/*
 * Builds an immutable set of service startup settings from command-line arguments, falling back to
 * paths relative to the executing assembly. An optional leading flag turns off certificate
 * revocation checks and shifts the positional arguments by one. The next two arguments give the
 * XML configuration path and the attachments directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  public class ServiceConfiguration
  {
    /// <summary>
    /// This relative default is resolved against the assembly directory. For example, C:\svc\bin
    /// gives C:\svc\bin\..\..\core\web.config.
    /// </summary>
    private static readonly string _hardCodedPathToConfigurationFile = Path.Combine("..", "..", "core", "web.config");
    private static readonly string _hardCodedPathToAttachmentsDirectory = Path.Combine("..", "..", "attachments");
    public string PathToConfigurationXML { get; }
    public string ConnectionStringName { get; }
    public string PathToAttachmentDirectory { get; }
    public bool IsSSLRevocationListCheckDisabled { get; }

    private ServiceConfiguration(string pathToConfigurationXML, string connectionStringName, string pathToAttachmentDirectory, bool disableRevocationCheck)
    {
      PathToConfigurationXML = pathToConfigurationXML;
      ConnectionStringName = connectionStringName;
      PathToAttachmentDirectory = pathToAttachmentDirectory;
      IsSSLRevocationListCheckDisabled = disableRevocationCheck;
    }

    public static ServiceConfiguration BuildFromArguments(string[] args)
    {
      return BuildFromArguments(args, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), null);
    }

    public static ServiceConfiguration BuildFromArguments(string[] args, string detachedFilesPath)
    {
      return BuildFromArguments(args, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), detachedFilesPath);
    }

    public static ServiceConfiguration BuildFromArguments(string[] args, string pathToCurrentExecutingAssembly, string detachedFilesPath)
    {
      // The flag is recognised only as the first argument and is compared case-insensitively. With
      // args ["-disableCertificateRevocationCheck", "a.config"] it is true, offset is 1, and the
      // config path comes from args[1].
      bool disableSslRevocationList = GetStringFromArg(args, 0)?.Equals("-disableCertificateRevocationCheck", StringComparison.CurrentCultureIgnoreCase) ?? false;
      int offset = disableSslRevocationList ? 1 : 0;

      var pathToXmlConfig = GetStringFromArg(args, 0 + offset) ?? Path.Combine(pathToCurrentExecutingAssembly, _hardCodedPathToConfigurationFile);

      // Attempt to get attachments from detached attachments folder, otherwise default to hard-coded path
      var pathToAttachments = GetStringFromArg(args, 1 + offset) ?? GetDefaultAttachmentFolder();

      return new ServiceConfiguration(pathToXmlConfig, "ObveRel-Database", pathToAttachments, disableSslRevocationList);

      // A non-blank detachedFilesPath takes precedence over the assembly-relative default, so
      // "D:\files" yields D:\files\Attachments.
      string GetDefaultAttachmentFolder()
      {
        if (string.IsNullOrWhiteSpace(detachedFilesPath))
        {
          return Path.Combine(pathToCurrentExecutingAssembly, _hardCodedPathToAttachmentsDirectory);
        }
        else
        {
          return Path.Combine(detachedFilesPath, "Attachments");
        }
      }
    }

    /// <summary>
    /// An index past the end and an empty string both count as absent and return null, so callers
    /// fall back to their defaults through ??.
    /// </summary>
    private static string GetStringFromArg(IReadOnlyList<string> args, int index)
    {
      if (args.Count > index && !string.IsNullOrEmpty(args[index]))
      {
        return args[index];
      }
      else
      {
        return null;
      }
    }
  }
}
