// Stand-in for SQLite.CodeFirst: EF6 database initializers that create the tables of the
// context's model in SQLite, since EF6's own initializers cannot write SQLite DDL. The table
// text comes from the store model that the DbModelBuilder builds.
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace SQLite.CodeFirst
{
    /// <summary>Creates each table of the model that the database does not hold yet.</summary>
    public class SqliteCreateDatabaseIfNotExists<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private readonly DbModelBuilder _modelBuilder;

        public SqliteCreateDatabaseIfNotExists(DbModelBuilder modelBuilder)
        {
            _modelBuilder = modelBuilder;
        }

        public virtual void InitializeDatabase(TContext context)
        {
            foreach (string statement in SqliteSchema.CreateTables(_modelBuilder, context))
            {
                context.Database.ExecuteSqlCommand(statement);
            }
        }
    }

    /// <summary>Drops the model's tables and creates them anew on every start.</summary>
    public class SqliteDropCreateDatabaseAlways<TContext> : IDatabaseInitializer<TContext> where TContext : DbContext
    {
        private readonly DbModelBuilder _modelBuilder;

        public SqliteDropCreateDatabaseAlways(DbModelBuilder modelBuilder)
        {
            _modelBuilder = modelBuilder;
        }

        public virtual void InitializeDatabase(TContext context)
        {
            foreach (EntitySet set in SqliteSchema.Tables(_modelBuilder, context))
            {
                context.Database.ExecuteSqlCommand($"DROP TABLE IF EXISTS \"{set.Table ?? set.Name}\"");
            }
            new SqliteCreateDatabaseIfNotExists<TContext>(_modelBuilder).InitializeDatabase(context);
        }
    }

    internal static class SqliteSchema
    {
        public static IEnumerable<EntitySet> Tables(DbModelBuilder modelBuilder, DbContext context)
        {
            return modelBuilder.Build(context.Database.Connection).StoreModel.Container.EntitySets;
        }

        public static IEnumerable<string> CreateTables(DbModelBuilder modelBuilder, DbContext context)
        {
            foreach (EntitySet set in Tables(modelBuilder, context))
            {
                EntityType entity = set.ElementType;
                var keys = entity.KeyProperties.ToList();
                bool identityKey = keys.Count == 1 && keys[0].IsStoreGeneratedIdentity;
                var columns = new List<string>();
                foreach (EdmProperty property in entity.Properties)
                {
                    if (identityKey && property == keys[0])
                    {
                        columns.Add($"\"{property.Name}\" INTEGER PRIMARY KEY AUTOINCREMENT");
                        continue;
                    }
                    string type = property.TypeName;
                    if (property.MaxLength.HasValue && !property.IsMaxLength) type += $"({property.MaxLength})";
                    columns.Add($"\"{property.Name}\" {type}{(property.Nullable ? "" : " NOT NULL")}");
                }
                if (!identityKey && keys.Count > 0)
                {
                    columns.Add($"PRIMARY KEY ({string.Join(", ", keys.Select(k => $"\"{k.Name}\""))})");
                }
                yield return $"CREATE TABLE IF NOT EXISTS \"{set.Table ?? set.Name}\" ({string.Join(", ", columns)})";
            }
        }
    }
}
