namespace Obverel.Domain.Common.Infrastructure
{
    /// <summary>
    /// Reads an optional value, falling back to the current one when no value was given (used by the CloneWith methods).
    /// </summary>
    public static class OptionalExtensions
    {
        /// <summary>
        /// One overload per Optional type (this namespace's and Obverel.Domain.Models'); both
        /// return the fallback only when HasValue is false.
        /// </summary>
        public static TType Or<TType>(this Optional<TType> optional, TType fallback) =>
            optional.HasValue ? optional.Value : fallback;

        public static TType Or<TType>(this Obverel.Domain.Models.Optional<TType> optional, TType fallback) =>
            optional.HasValue ? optional.Value : fallback;
    }
}
