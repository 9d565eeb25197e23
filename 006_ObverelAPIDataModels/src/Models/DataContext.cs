/*
 * An Entity Framework context that keeps each entity's own ObjectState in step with the change
 * tracker across every save. Each SaveChanges overload first pushes IObjectState values into the
 * tracker entries, then runs the base save, then copies the resulting tracker states back onto the
 * entities. Entity mappings come from every EntityTypeConfiguration in this assembly. Database
 * initialization is switched off for the type, and lazy loading and proxy creation are off for
 * each instance.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Common.Properties;

namespace Obverel.API.Data.Models.Models {
    public class DataContext : DbContext, IDataContextAsync {
        #region Protected Fields

        [UsedImplicitly]
        private bool _isDisposed;

        #endregion

        #region Automatic Properties

        /// <summary>
        /// This is useful to ensure that you are using the same context that was used to track the entities through the ASP.NET MVC Pipeline.
        /// <remarks>http://stackoverflow.com/a/21821104</remarks>
        /// </summary>
        public Guid InstanceID {get; private set;}

        #endregion

        #region Properties

        /// <summary>
        /// Forwards to the base generic Set, so calls made through this type and calls made through
        /// DbContext reach the same set.
        /// </summary>
        public DbSet<T> Set<T>() where T : class {
            return base.Set<T>();
        }

        public DbContext DbContext => this;

        /// <summary>
        /// DbContext accepts either a connection string name or a full connection string, so this
        /// settings value is passed to the base constructor unchanged.
        /// </summary>
        public static string DefaultConnectionStringName => CommonSettings.Default.APIDatabaseConnectionStringName;

        #endregion

        #region Construction and Initialization

        static DataContext() {
            // Passing null disables database initialization for this context type, so EF never
            // creates or alters the schema. This runs once, before the first instance is built.
            Database.SetInitializer<DataContext>(null);
        }

        /// <summary>
        /// Do not remove.
        /// </summary>
        public DataContext() : this(DefaultConnectionStringName) { }

        /// <summary>
        /// Constructs an instance of <see cref="DataContext"/>.
        /// </summary>
        /// <param name="nameOrConnectionString">If null, <see cref="DefaultConnectionStringName"/> will be used as the connection string argument for <see cref="DbContext"/>.</param>
        public DataContext(string nameOrConnectionString = null) : base(nameOrConnectionString ?? DefaultConnectionStringName) {
            // Each instance gets a new Guid, so comparing InstanceID tells whether two references
            // share one context.
            InstanceID = Guid.NewGuid();

            // With both settings off, navigation properties load only through Include or explicit
            // loading, and queries return plain entity instances rather than proxies.
            this.Configuration.LazyLoadingEnabled = false;
            this.Configuration.ProxyCreationEnabled = false;
        }

        /// <summary>
        /// Entities that do not implement IObjectState keep their tracker state. For example, an
        /// entity whose ObjectState is Deleted gets EntityState.Deleted, so the base save issues a
        /// delete for it.
        /// </summary>
        private void SyncObjectsStatePreCommit() {
            foreach (DbEntityEntry dbEntityEntry in this.ChangeTracker.Entries()) {
                IObjectState objectStateHoldingEntity = dbEntityEntry.Entity as IObjectState;

                if (objectStateHoldingEntity != null) {
                    dbEntityEntry.State = StateHelper.ConvertState(objectStateHoldingEntity.ObjectState);
                }
            }
        }

        /// <summary>
        /// AddFromAssembly picks up every configuration class in this assembly, so a new mapping
        /// class needs no line here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            base.OnModelCreating(modelBuilder);

            // Apply the fluent API entity type configurations from this assembly.
            modelBuilder.Configurations.AddFromAssembly(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// The order matters. The pre-sync must come before the base save, or states set on the
        /// entities are ignored. The post-sync must come after, so that, for example, an Added
        /// entity reads Unchanged once saved. If the base save throws, the post-sync is skipped and
        /// the entities keep the states they were given.
        /// </summary>
        public override int SaveChanges() {
            SyncObjectsStatePreCommit();

            int changesMadeAfterCommittingToDatabase = base.SaveChanges();

            SyncObjectsStatePostCommit();

            return changesMadeAfterCommittingToDatabase;
        }

        /// <summary>
        /// Same sequence as SaveChanges; the post-sync runs only after the awaited save completes.
        /// </summary>
        public override async Task<int> SaveChangesAsync() {
            SyncObjectsStatePreCommit();

            int changesMadeAfterCommittingToDatabase = await base.SaveChangesAsync();

            SyncObjectsStatePostCommit();

            return changesMadeAfterCommittingToDatabase;
        }

        /// <summary>
        /// Same as the overload above, with the token passed through to the base save.
        /// </summary>
        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken) {
            SyncObjectsStatePreCommit();

            int changesMadeAfterCommittingToDatabase = await base.SaveChangesAsync(cancellationToken);

            SyncObjectsStatePostCommit();

            return changesMadeAfterCommittingToDatabase;
        }

        /// <summary>
        /// Syncs one entity outside a save. Setting State on the entry of an untracked entity
        /// attaches it. Null or non-IObjectState arguments do nothing.
        /// </summary>
        public void SyncObjectState(object entity) {
            if (entity is IObjectState objectStateHoldingEntity) {
                Entry(entity).State = StateHelper.ConvertState(objectStateHoldingEntity.ObjectState);
            }
        }

        /// <summary>
        /// Copies each tracked entry's state back onto its entity. Entries removed from tracking by
        /// the save are no longer enumerated here.
        /// </summary>
        public void SyncObjectsStatePostCommit() {
            foreach (DbEntityEntry dbEntityEntry in this.ChangeTracker.Entries()) {
                IObjectState objectStateHoldingEntity = dbEntityEntry.Entity as IObjectState;
                
                if (objectStateHoldingEntity != null) {
                    objectStateHoldingEntity.ObjectState = StateHelper.ConvertState(dbEntityEntry.State);
                }
            }
        }
        #region From UnitOfWork Class

        /// <summary>
        /// The flag is set before the base dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing) {
            _isDisposed = true;
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region For Abstraction Reimplementations

        /// <summary>
        /// The explicit implementation exposes the base Database through the IDataContext interface
        /// without adding a second public member.
        /// </summary>
        Database IDataContext.Database => Database;

        #endregion
    }
}
