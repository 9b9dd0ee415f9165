/*
 * Declares the COM-visible contract for application and database settings, reachable as typed
 * properties or by string name; the two type codes are plain ints.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("D7429CBD-68AD-4B20-B0EF-D9852977BAC2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistryPlatform
    {
        string ApplicationName { get; set; }
        int ApplicationType { get; set; }
        string DatabaseName { get; set; }
        int DatabaseType { get; set; }

        void Copy(ISageRegistryPlatform o);
        string GetValue(string name);
        Boolean HasChange();
        void SetValue(string name, string value);
        void Updated();

    }
}
