using System;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;

namespace Obverel.API.Data.Models.Infrastructure {
    /// <summary>
    /// Fluent API helpers shared by the entity type configurations.
    /// </summary>
    public static class EntityTypeConfigurationExtensions {
        /// <summary>
        /// Makes the given unique string ID (a user ID, at most 50 characters) the entity's key.
        /// </summary>
        public static EntityTypeConfiguration<TEntity> HasKeyUniqueIDAsString<TEntity>(this EntityTypeConfiguration<TEntity> configuration, Expression<Func<TEntity, string>> keyExpression) where TEntity : class {
            configuration.HasKey(keyExpression);
            configuration.Property(keyExpression).IsRequired().HasMaxLength(50);
            return configuration;
        }

        /// <summary>
        /// Makes the given integer ID the entity's key.
        /// </summary>
        public static EntityTypeConfiguration<TEntity> HasKeyIntegerID<TEntity, TKey>(this EntityTypeConfiguration<TEntity> configuration, Expression<Func<TEntity, TKey>> keyExpression) where TEntity : class {
            configuration.HasKey(keyExpression);
            return configuration;
        }
    }
}
