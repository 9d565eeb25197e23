/*
 * Carries two settings for a repository call: how it enlists in a unit of work and which isolation
 * level to use. Factory methods cover the common cases.
 */
using System.Data;

namespace Obverel.API.Data.Models.Repository {
    /// <summary>
    /// How a repository operation takes part in the unit of work: whether it opens (or joins) a transaction, and at which isolation level.
    /// </summary>
    public class UnitOfWorkOptions {
        public enum UnitOfWorkEnlistmentOptions {
            DoNotEnlist,
            ShouldBeginNewUnitOfWork,
            ShouldEnlistInExistingUnitOfWork,
            /// <summary>
            /// These aliases reuse the values of the three base members. NotSupported equals
            /// DoNotEnlist, and Enlist, EnlistForTransaction and EnlistInAmbientTransaction all
            /// equal ShouldEnlistInExistingUnitOfWork, so a switch cannot list an alias and its
            /// base as separate cases.
            /// </summary>
            NotSupported = DoNotEnlist,
            AlwaysNew = ShouldBeginNewUnitOfWork,
            Enlist = ShouldEnlistInExistingUnitOfWork,
            EnlistForTransaction = ShouldEnlistInExistingUnitOfWork,
            EnlistInAmbientTransaction = ShouldEnlistInExistingUnitOfWork
        }

        /// <summary>
        /// Not initialized, so a new instance starts at DoNotEnlist, the enum's zero value.
        /// </summary>
        public UnitOfWorkEnlistmentOptions UnitOfWorkEnlistmentOption { get; set; }

        public IsolationLevel TransactionIsolationLevel { get; set; } = IsolationLevel.Unspecified;

        public static UnitOfWorkOptions Create(UnitOfWorkEnlistmentOptions unitOfWorkEnlistmentOption, IsolationLevel transactionIsolationLevel = IsolationLevel.Unspecified) {
            return new UnitOfWorkOptions { UnitOfWorkEnlistmentOption = unitOfWorkEnlistmentOption, TransactionIsolationLevel = transactionIsolationLevel };
        }

        /// <summary>
        /// The isolation level stays at Unspecified.
        /// </summary>
        public static UnitOfWorkOptions CreateNonEnlistingUnitOfWorkOptions() {
            return Create(UnitOfWorkEnlistmentOptions.DoNotEnlist);
        }
    }
}
