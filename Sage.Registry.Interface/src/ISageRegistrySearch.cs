/*
 * Declares a COM-visible server-and-port settings contract whose fixed GUID below is what COM
 * clients bind to, so it must stay unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("5EB7EA0E-AA90-407F-BE64-CD86112DA444")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistrySearch
    {
        int Port { get; set; }
        string Server { get; set; }
        void Copy(ISageRegistrySearch o);
        Boolean HasChange();
        void Updated();
    }
}
