/*
 * Turns on multicore JIT profiling. The profile folder is set only on the first call in the
 * process, and each call starts a named profile.
 */
using System;
using System.IO;
using System.Runtime;

namespace Obverel.Services.Email.Incoming.Common.Configuration
{
  public static class StartupOptimization
  {
    public static void ActivateMultiCoreJit(string profileName)
    {
      if (!_isProfileRootSet)
      {
        _isProfileRootSet = true;

        // The profile root is placed next to this assembly.
        // See https://learn.microsoft.com/en-us/dotnet/framework/performance/multicore-jit
        var rootPath = Path.Combine(Path.GetDirectoryName(typeof(StartupOptimization).Assembly.Location) ?? @"C:\profile", "AppCache");
        if (!Directory.Exists(rootPath))
        {
          Directory.CreateDirectory(rootPath);
        }

        ProfileOptimization.SetProfileRoot(rootPath);
      }

      // The profile name is the process friendly name without its extension, a dot, and
      // profileName. For example, "Service.exe" with "Startup" gives "Service.Startup".
      ProfileOptimization.StartProfile($"{Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName)}.{profileName}");
    }

    private static bool _isProfileRootSet = false;
  }
}
