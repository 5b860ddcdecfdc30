using System.Configuration;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using fennoren.asdu.db.productmatrix.model;

namespace fennoren.asdu.db.productmatrix
{
    /// <summary>
    /// The product matrix, a SQLite database. A "name=" connection string is looked up in the
    /// application's configuration; when it is not there the database is ProductMatrix.db in the
    /// data folder. dropAndCreate empties the database and lays down its tables again; without it
    /// a missing file is not created, so a reader never leaves an empty file where the update
    /// check moves the downloaded one.
    /// </summary>
    [DbConfigurationType(typeof(ProductMatrixDbConfiguration))]
    public class ProductMatrixContext : DbContext
    {
        public const string DefaultConnectionString = "data source=|DataDirectory|/ProductMatrix.db;BinaryGUID=False";
        private const string SchemaResource = "fennoren.asdu.db.productmatrix.productmatrix_sqlite.sql";

        static ProductMatrixContext()
        {
            Database.SetInitializer<ProductMatrixContext>(null);
        }

        public ProductMatrixContext(string nameOrConnectionString, bool dropAndCreate)
            : base(CreateConnection(nameOrConnectionString, dropAndCreate), true)
        {
            if (dropAndCreate) CreateSchema();
        }

        public DbSet<SystemDefinition> SystemDefinitions { get; set; }
        public DbSet<ProductLine> ProductLines { get; set; }
        public DbSet<ComponentVersion> ComponentVersions { get; set; }
        public DbSet<Component> Components { get; set; }

        private static DbConnection CreateConnection(string nameOrConnectionString, bool dropAndCreate)
        {
            var connectionString = nameOrConnectionString;
            if (nameOrConnectionString.StartsWith("name="))
            {
                connectionString = ConfigurationManager.ConnectionStrings[nameOrConnectionString.Substring(5)]?.ConnectionString
                                   ?? DefaultConnectionString;
            }
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            if (!dropAndCreate) builder.FailIfMissing = true;
            return new SQLiteConnection(builder.ConnectionString);
        }

        private void CreateSchema()
        {
            using (var stream = typeof(ProductMatrixContext).Assembly.GetManifestResourceStream(SchemaResource))
            using (var reader = new StreamReader(stream))
            {
                Database.ExecuteSqlCommand(reader.ReadToEnd());
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<SystemDefinition>().HasMany(s => s.ComponentVersions).WithMany()
                .Map(m => m.ToTable("SystemDefinitionComponentVersions").MapLeftKey("SystemDefinition_Id").MapRightKey("ComponentVersion_Id"));
            modelBuilder.Entity<ProductLine>().HasMany(s => s.ComponentVersions).WithMany()
                .Map(m => m.ToTable("ProductLineComponentVersions").MapLeftKey("ProductLine_Id").MapRightKey("ComponentVersion_Id"));
            modelBuilder.Entity<ComponentVersion>().HasMany(s => s.Products).WithMany()
                .Map(m => m.ToTable("ComponentVersionProducts").MapLeftKey("ComponentVersion_Id").MapRightKey("Product_Id"));
            modelBuilder.Entity<Component>().HasMany(c => c.ComponentVersions).WithRequired(v => v.ComponentDefinition).HasForeignKey(v => v.Component_Id);
        }
    }

    /// <summary>
    /// Registers the SQLite provider with EF6 in code.
    /// </summary>
    public class ProductMatrixDbConfiguration : DbConfiguration
    {
        public ProductMatrixDbConfiguration()
        {
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
        }
    }
}
