using System.Data.Entity;
using System.Data.SQLite;
using SQLite.CodeFirst;
using fennoren.historian.model;

namespace fennoren.historian
{
    public class HistorianContext : DbContext
    {
        private readonly bool _dropAndCreateNew;

        static HistorianContext()
        {
            DbSettings.ConnectionStringInit();
        }

        /// <summary>
        /// Passing true wipes and rebuilds the database on first use.
        /// </summary>
        public HistorianContext(bool dropAndCreateNew = false)
            : base("name=HistorianConnection")
        {
            this._dropAndCreateNew = dropAndCreateNew;
        }

        /// <summary>
        /// Chooses the initializer by provider, as the SQLite builders need the model builder for
        /// schema creation.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Runs once per model build, so the flag from the first context in the process decides
            // the initializer.
            IDatabaseInitializer<HistorianContext> initializer = _dropAndCreateNew
                ? (Database.Connection is SQLiteConnection ? new SqliteDropCreateDatabaseAlways<HistorianContext>(modelBuilder) : (IDatabaseInitializer<HistorianContext>)new DropCreateDatabaseAlways<HistorianContext>())
                : (Database.Connection is SQLiteConnection ? new SqliteCreateDatabaseIfNotExists<HistorianContext>(modelBuilder) : (IDatabaseInitializer<HistorianContext>)new CreateDatabaseIfNotExists<HistorianContext>());
            Database.SetInitializer(initializer);
        }

        public virtual DbSet<HistorianEvent> Events { get; set; }
    }
}
