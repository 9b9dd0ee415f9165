/*
 * Declares a COM-visible server-and-port settings contract; Port is a plain int, so the type
 * itself places no range on it.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("C5390936-D63B-4075-970C-B1E5E98B22C7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistryScheduler
    {
        int Port { get; set; }
        string Server { get; set; }
        void Copy(ISageRegistryScheduler o);
        bool HasChange();
        void Updated();
    }
}
