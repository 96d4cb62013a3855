using System;
using System.Runtime.InteropServices;
 
namespace mshtml
{
    /// <summary>
    /// Declares only replaceNode of the MSHTML node interface. The Guid and DispId must match the
    /// COM definition.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("3050f5da-98b5-11cf-bb82-00aa00bdce0b")]
    public interface IHTMLDOMNode
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(-2147417045)]
        IHTMLDOMNode replaceNode([In, MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode replacement);
    }
}
