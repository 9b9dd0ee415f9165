/*
 * Declares the COM-visible record of one session, with data source and catalog, SPID, host
 * processes, user and group ids and names, time fields kept as strings, and IsActive, IsRunning
 * and Kill.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("6C89A3AF-4757-4684-9FC5-A3DA4268602B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISession
    {
        string DataSource { get; set; }
        string Catalog { get; set; }
        string Guid { get; set; }
        Int32 SPID { get; set; }
        string HostProcess { get; set; }
        string HostProcessParent { get; set; }
        Int32 User { get; set; }
        string UserName { get; set; }
        Int32 Group { get; set; }
        string GroupName { get; set; }
        string FinancialYear { get; set; }
        /// <summary>
        /// LoginTime and StartTime are strings, so their format and parsing are left to
        /// implementers.
        /// </summary>
        string LoginTime { get; set; }
        string StartTime { get; set; }
        string HWnd { get; set; }
        string FileName { get; set; }

        bool IsActive();
        bool IsRunning();
        void Kill();
    }
}
