/*
 * Reports feature flags from process environment variables; a flag is set when its variable has
 * non-whitespace text.
 */
using System;

namespace Obverel.Domain.Business
{
    public class EnvironmentFlags : IFeatureFlags
    {
        private static bool IsFlagSetInEnvironment( string flag )
        {
            var flagSet = false;

            var flagValue = Environment.GetEnvironmentVariable( flag );
            // Any non-whitespace text, even "false" or "0", counts as set.
            if ( !string.IsNullOrWhiteSpace( flagValue ) )
            {
                flagSet = true;
            }

            return flagSet;
        }

        public bool IsFlagSet( string flag )
        {
            return IsFlagSetInEnvironment( flag );
        }

        public bool IsFlagSet( Flags flag )
        {
            return IsFlagSetInEnvironment( flag.ToString() );
        }

        public string GetFlagValue( Flags flag )
        {
            // Returns the raw text, or null when the variable is absent.
            return Environment.GetEnvironmentVariable( flag.ToString() );
        }
    }
}
