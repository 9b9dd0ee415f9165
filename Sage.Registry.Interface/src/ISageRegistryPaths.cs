/*
 * Declares the COM-visible contract for path settings, exposing each path as a typed property and
 * also by string name through GetValue, SetValue and IsNull.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Registry
{
    [ComVisible(true)]
    [Guid("6079F214-2227-4E6A-93CC-0B93AD6BB743")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISageRegistryPaths
    {
        string DefaultPathData { get; set; }
        string DefaultPathTemp { get; set; }
        string PathPrograms { get; set; }
        string PathServer { get; set; }

        void Copy(ISageRegistryPaths o);
        string GetValue(string name);
        Boolean HasChange();
        Boolean IsNull(string name);
        void SetValue(string name, string value);
        void Updated();
        /// <summary>
        /// Dual-interface slots follow declaration order, so new members belong after this one
        /// rather than between existing ones.
        /// </summary>
        string DefaultPathUser { get; set; }
    }
}
