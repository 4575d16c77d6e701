// Stand-in for System.Data.SqlServerCe.SqlCeProviderFactory (SQL Server Compact 4.0, not served
// by any registry): the factory that DbProviderFactories hands out for the invariant name
// "System.Data.SqlServerCe.4.0"; its connections go to SQLite. It also answers Entity Framework 4
// with the provider services of SqlCeProviderServices.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        /// <summary>
        /// Mono's System.Data.Entity lacks the EDM schemas (System.Data.Resources.*.xsd) it
        /// validates csdl, ssdl, msl and provider manifests with; the EntityFramework package's
        /// assembly holds the same resources under the same names.
        /// </summary>
        static SqlCeProviderFactory()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
                e.Name.StartsWith("System.Data.Resources.", StringComparison.Ordinal)
                    ? typeof(System.Data.Entity.DbContext).Assembly : null;
        }

        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
        }
    }
}
