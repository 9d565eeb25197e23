/*
 * Converts in both directions between ObjectState and Entity Framework's EntityState. DataContext
 * uses it before each save to set the tracker states and after each save to read them back.
 */
using System;
using System.Data.Entity;
using System.Linq;

using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Models {
    /// <summary>
    /// This is useful for going to and from Entity Framework types and Object State types. This allows the use of self tracking entities.
    /// </summary>
    public class StateHelper {
        /// <summary>
        /// Any value other than Added, Modified or Deleted, including values outside the enum, maps
        /// to Unchanged, so this direction never throws.
        /// </summary>
        public static EntityState ConvertState(ObjectState state) {
            switch (state) {
                case ObjectState.Added:
                    return EntityState.Added;
                case ObjectState.Modified:
                    return EntityState.Modified;
                case ObjectState.Deleted:
                    return EntityState.Deleted;
                default:
                    return EntityState.Unchanged;
            }
        }

        /// <summary>
        /// Detached folds into Unchanged, so a round trip turns Detached into Unchanged and then
        /// into Unchanged again. EntityState is a flags enum, so a combined value such as Added |
        /// Modified reaches the default case and throws.
        /// </summary>
        public static ObjectState ConvertState(EntityState state) {
            switch (state) {
                case EntityState.Detached:
                    return ObjectState.Unchanged;
                case EntityState.Unchanged:
                    return ObjectState.Unchanged;
                case EntityState.Added:
                    return ObjectState.Added;
                case EntityState.Deleted:
                    return ObjectState.Deleted;
                case EntityState.Modified:
                    return ObjectState.Modified;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }
    }
}
