namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    /// <summary>
    /// Settings to use with LoopViolationChecker class, to determine if email violates loop
    /// violation rules.
    /// </summary>
    public class LoopViolationSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoopViolationSettings"/> class.
        /// </summary>
        /// <param name="count">Determines how many emails from the same person until it is a violation.</param>
        /// <param name="timeLimitInMinutes">The time limit in minutes for email loop violation check.</param>
        public LoopViolationSettings(int count, int timeLimitInMinutes)
        {
            // Both values are stored without range checks, so zero or negative values are kept as
            // given. Neither can change after construction.
            this.Count = count;
            this.TimeLimitInMinutes = timeLimitInMinutes;
        }

        /// <summary>
        /// Gets the time limit in minutes for email loop violation check.
        /// </summary>
        public int TimeLimitInMinutes { get; }

        /// <summary>
        /// Gets the count which determines when a email loop violation occurs.
        /// </summary>
        public int Count { get; }
    }
}
