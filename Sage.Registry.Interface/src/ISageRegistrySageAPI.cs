/*
 * Declares a COM-visible server-and-port settings contract; three sibling interfaces share this
 * shape, but each has its own GUID and Copy parameter type.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("A558BEB0-939A-4FDD-A5B7-1C7FD20FAA8E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistrySageAPI
    {
        int Port { get; set; }
        string Server { get; set; }
        void Copy(ISageRegistrySageAPI o);
        Boolean HasChange();
        void Updated();
    }
}
