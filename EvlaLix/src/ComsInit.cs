/*
 * Declares two COM interfaces: one through which a host hands an object its site and reads it
 * back, and one for reading and setting safety options.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace EvlaLix
{
    [ComVisible(true),
    Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as the int result instead of turning failures into
        /// exceptions.
        /// </summary>
        [PreserveSig,MethodImpl(MethodImplOptions.PreserveSig)]
        int SetSite([MarshalAs(UnmanagedType.IUnknown)] object site);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSite(ref Guid guid, out IntPtr ppvSite);
    }

    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectSafety
    {
        void GetInterfaceSafetyOptions(int riid, out int pdwSupportedOptions, out int pdwEnabledOptions);

        void SetInterfaceSafetyOptions(int riid, int dwOptionsSetMask, int dwEnabledOptions);
    }
}
