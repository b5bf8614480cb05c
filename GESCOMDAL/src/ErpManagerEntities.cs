/*
 * Entity Framework context that exposes three tables as DbSets. The parameterless constructor
 * takes the connection string named ErpManagerEntities from configuration.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace GESCOMDAL
{
    public class ErpManagerEntities : DbContext
    {
        public ErpManagerEntities(string connectionString)
            : base(connectionString)
        {
        }
        public ErpManagerEntities()
            : base("name=ErpManagerEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First from building a model, so the mapping must come from
            // the metadata named in the connection string.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<T_CONSISTENCY_DATA> T_CONSISTENCY_DATA { get; set; }
        public virtual DbSet<T_ERP_DATA> T_ERP_DATA { get; set; }
        public virtual DbSet<T_HISTORIC> T_HISTORIC { get; set; }
    }
}
