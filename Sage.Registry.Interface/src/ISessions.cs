/*
 * Declares the COM-visible collection of ISession entries, together with file-related members and
 * an ITools reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("FCE1FD51-75E2-4946-A906-0E45493AEFFA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISessions
    {
        string FileName { get; }
        string LastWrite { get; }
        Boolean Updated { get; set; }
        int MainProcessID { get; }
        /// <summary>
        /// Generic List&lt;T&gt; cannot cross COM, so it is hidden here, and COM clients reach
        /// entries through Count and GetSession instead.
        /// </summary>
        [ComVisible(false)]
        List<ISession> List { get; set; }
        int Count { get; }
        int Maximum { get; set; }
        ISession GetSession(Int32 index);
        ISession GetSessionByHostProcess(string hostprocess);
        ISession GetSessionBySameData(string dataSource, string catalog, string userName, Int32 group);
        ISession GetActiveSession();
        void AddSession(ISession session);
        void RemoveSession(ISession session);

        bool Exists();
        bool HasChanged();
        void Save();
        void Refresh();
        void Delete();
        void KillSessions();
        /// <summary>
        /// Dispose is declared directly and not through IDisposable, so a C# using block cannot
        /// rely on this interface alone.
        /// </summary>
        void Dispose();
        ITools Tools { get; }
        int ActiveSaveAsync();
    }
}
