using System;

namespace Obverel.Domain.Business
{
    public interface IFeatureFlags
    {
        public bool IsFlagSet(string flag);

        public bool IsFlagSet(Flags flag);

        /// <summary>
        /// Returns the value associated with a given flag (if any)
        /// This is useful for 1 parameter flags.
        /// </summary>
        public string GetFlagValue(Flags flag);
    }
}
