/*
 * Declares a COM IDispatch interface that lets managed code call two members of an external
 * automation server. Execute sends a string command and returns a string. Feval calls a named
 * function with up to thirty-two optional arguments and returns the requested outputs in one
 * object. The gap members hold the places of server members that are not declared here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MLApp
{
    [ComImport, Guid("669CEC93-6E22-11CF-A4D6-00A024583C19")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DIMLApp
    {
        /// <summary>
        /// Under the _VtblGapN_M naming the runtime skips M slots, so the members declared after it
        /// keep their positions.
        /// </summary>
        void _VtblGap1_2();

        /// <summary>
        /// Calls are dispatched by this DispId, so it has to match the id the server assigns to
        /// Execute.
        /// </summary>
        [DispId(0x60020002)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        string Execute([In][MarshalAs(UnmanagedType.BStr)] string Name);

        void _VtblGap2_9();

        /// <summary>
        /// nargout sets how many outputs are requested, and they come back together in pvarArgOut;
        /// arguments the caller leaves out are passed as missing through [Optional].
        /// </summary>
        [DispId(0x6002000C)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Feval([In][MarshalAs(UnmanagedType.BStr)] string bstrName, [In] int nargout, [MarshalAs(UnmanagedType.Struct)] out object pvarArgOut, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg2, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg3, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg4, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg5, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg6, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg7, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg8, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg9, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg10, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg11, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg12, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg13, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg14, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg15, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg16, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg17, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg18, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg19, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg20, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg21, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg22, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg23, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg24, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg25, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg26, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg27, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg28, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg29, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg30, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg31, [In][Optional][MarshalAs(UnmanagedType.Struct)] object arg32);
    }
}
