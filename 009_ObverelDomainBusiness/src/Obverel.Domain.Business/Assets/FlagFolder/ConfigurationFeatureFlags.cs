using Microsoft.Extensions.Configuration;

namespace Obverel.Domain.Business
{
    /// <summary>
    /// Feature flags read from the application's configuration (settings files and environment variables):
    /// a flag is set when its key holds a value.
    /// </summary>
    public class ConfigurationFeatureFlags : IFeatureFlags
    {
        private readonly IConfiguration _configuration;

        public ConfigurationFeatureFlags(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public bool IsFlagSet(string flag)
        {
            return !string.IsNullOrWhiteSpace(_configuration[flag]);
        }

        public bool IsFlagSet(Flags flag)
        {
            return IsFlagSet(flag.ToString());
        }

        public string GetFlagValue(Flags flag)
        {
            return _configuration[flag.ToString()];
        }
    }
}
