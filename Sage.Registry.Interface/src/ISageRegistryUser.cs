/*
 * Declares the COM-visible per-user settings contract. It holds paths, trace options, a
 * connection, a login list addressed by data source and catalog, and a reference to an
 * ISageRegistry.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("65FED1B8-9E8A-4669-B343-5F613CBD2BDF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistryUser
    {
        string CommandLine { get; set; }
        ISageRegistryConnection Connection { get; set; }
        string Id { get; set; }        
        /// <summary>
        /// Logins is exposed as an array; AddLogin, GetLogin, GetLoginIndex and the sort helpers
        /// address entries by their data source and catalog pair.
        /// </summary>
        ISageRegistryLogins[] Logins { get; set; }
        bool LowResolutionCounter { get; set; }
        string PathServer { get; set; }
        string PathTemp { get; set; }
        string TraceFile { get; set; }
        string TraceMode { get; set; }
        void Updated();
        string UserName { get; set; }
        string WorkstationID { get; set; }
        ISageRegistry Registry { get; set; }

        ISageRegistryLogins AddLogin(string dataSource, string catalog, string date);
        void Copy(ISageRegistryUser o);
        ISageRegistryLogins GetLogin(string dataSource, string catalog);
        string[] GetLoginCatalog(string dataSource, string sortExpression);
        string[] GetLoginDataSource(String sortExpression);
        Int32 GetLoginIndex(string dataSource, string catalog);
        string GetValue(string name);
        bool HasChange();
        Boolean IsNull(string name);
        void SetValue(string name, string value);
        ISageRegistryLogins[] SortedLogins(string sortExpression);
        /// <summary>
        /// FileName has only a getter, so clients can read it but cannot set it through this
        /// interface.
        /// </summary>
        string FileName { get; }
        bool HasFileChanged();        
        string PathUser { get; set; }
    }
}
