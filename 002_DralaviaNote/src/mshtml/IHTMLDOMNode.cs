using System;
using System.Runtime.InteropServices;
 
namespace mshtml
{
    /// <summary>
    /// Declares only replaceNode of the MSHTML node interface, so it is called through IDispatch by
    /// its DispId, not by its place in the vtable. The Guid and DispId must match the COM definition.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("3050f5da-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLDOMNode
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(-2147417045)]
        IHTMLDOMNode replaceNode([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode replacement);
    }
}
