using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace GESCOMDAL
{
    /// <summary>
    /// Registers the SQLite provider (System.Data.SQLite.EF6) named in the connection strings of
    /// ErpManagerEntities, so no host needs it in its own configuration file. Entity Framework
    /// finds this class because it sits in the assembly of the context. The SQLite build in use
    /// does not tell its factory from its connection, so the resolver does.
    /// </summary>
    public class ErpManagerDbConfiguration : DbConfiguration, IDbProviderFactoryResolver
    {
        public ErpManagerDbConfiguration()
        {
            DbProviderServices services = (DbProviderServices) SQLiteProviderFactory.Instance.GetService(typeof (DbProviderServices));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetProviderFactoryResolver(this);
        }

        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }
}
