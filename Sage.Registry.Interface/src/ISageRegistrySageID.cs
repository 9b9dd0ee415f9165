/*
 * Declares a COM-visible server-and-port settings contract; Copy accepts only another instance of
 * this interface, not the similarly shaped siblings.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("4124086F-7BFC-47BA-AD31-97427F856C24")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistrySageID
    {
        int Port { get; set; }
        string Server { get; set; }
        void Copy(ISageRegistrySageID o);
        Boolean HasChange();
        void Updated();
    }
}
