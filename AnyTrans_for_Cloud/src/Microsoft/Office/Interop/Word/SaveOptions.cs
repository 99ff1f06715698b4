/*
 * Declares a small slice of Word's COM automation model: an application object, its document
 * collection, a document, and the enums their calls take. The interfaces are matched to Word's own
 * types by Guid and TypeIdentifier, and each member is reached through its DispId rather than by
 * name. The types chain together: Application.Documents yields Documents, whose Open returns a
 * Document, whose SaveAs takes a WdSaveFormat such as wdFormatXPS. Documents.Close and
 * Application.Quit take a WdSaveOptions value. Every method argument is a by-reference object
 * marshaled as a VARIANT, so enum values are passed boxed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Each member's DispId and marshaling must match Word's own definition, because calls are
    /// dispatched by those ids; DefaultMember marks Name, at DispId 0, as the default property.
    /// </summary>
    [ComImport]
    [DefaultMember("Name")]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface _Application
    {
        [DispId(1000)]
        Application Application { [MethodImpl(MethodImplOptions.InternalCall), DispId(1000)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(6)]
        Documents Documents { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(3)]
        Document ActiveDocument { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(0x17)]
        bool Visible { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] set; }
        [DispId(0x5b)]
        WdWindowState WindowState { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5b)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x5b)] set; }
        /// <summary>
        /// SaveChanges takes a boxed WdSaveOptions value; optional arguments that are left out can
        /// be passed as Type.Missing so that Word applies its own defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x451)]
        void Quit([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
    }
    /// <summary>
    /// Shares the Guid of _Application and adds no members, so both names refer to the same Word
    /// interface; the Application property returns this type.
    /// </summary>
    [ComImport]
    [Guid("00020970-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Application : _Application
    {
    }
    [TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdSaveOptions"), Guid("E1B4A968-3072-3060-B6B7-1A1356D45CA2")]
    public enum WdSaveOptions
    {
        /// <summary>
        /// Takes the value 0 implicitly as the first member, while the other two members are
        /// negative.
        /// </summary>
        wdDoNotSaveChanges,
        wdPromptToSaveChanges = -2,
        wdSaveChanges = -1
    }
    /// <summary>
    /// Close uses DispId 0x451, the same id as Application.Quit, and takes SaveChanges in the same
    /// way.
    /// </summary>
    [Guid("0002096C-0000-0000-C000-000000000046")]
    [ComImport, TypeIdentifier]
    [DefaultMember("Item")]
    public interface Documents : IEnumerable
    {
        [DispId(0x451), MethodImpl(MethodImplOptions.InternalCall)]
        void Close([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveChanges, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object RouteDocument);
        /// <summary>
        /// FileName is the only argument not marked optional; the others may be passed as missing,
        /// and the Document that is returned is a COM object.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        Document Open([In, MarshalAs(UnmanagedType.Struct)] ref object FileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ConfirmConversions, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ReadOnly, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object PasswordDocument, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object PasswordTemplate, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Revert, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordDocument, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object WritePasswordTemplate, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Format, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Encoding, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Visible, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object OpenAndRepair, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DocumentDirection, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object NoEncodingDialog, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object XMLTransform);
    }

    /// <summary>
    /// Document reaches this interface through inheritance and shares its Guid, in the same way
    /// that Application shares the Guid of _Application.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("0002096B-0000-0000-C000-000000000046"), DefaultMember("Name")]
    public interface _Document
    {
        [DispId(0)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Passing a boxed WdSaveFormat.wdFormatXPS as FileFormat selects XPS output, the only
        /// format declared here.
        /// </summary>
        [DispId(0x178), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object FileName, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object FileFormat, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object LockComments, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Password, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object WritePassword, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ReadOnlyRecommended, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object EmbedTrueTypeFonts, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveNativePictureFormat, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveFormsData, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object SaveAsAOCELetter, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Encoding, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object InsertLineBreaks, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object AllowSubstitutions, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object LineEnding, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object AddBiDiMarks);
    }
    [ComImport, TypeIdentifier, Guid("0002096B-0000-0000-C000-000000000046")]
    public interface Document : _Document
    {
    }
    [TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdSaveFormat")]
    public enum WdSaveFormat
    {
        wdFormatXPS = 18
    }
    /// <summary>
    /// Normal is 0, Maximize is 1 and Minimize is 2, so the declaration order does not follow the
    /// numeric order.
    /// </summary>
    [TypeIdentifier("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdWindowState"), Guid("458C4ACC-B973-3A1A-8E72-F3361D5D9F55")]
    public enum WdWindowState
    {
        wdWindowStateMaximize = 1,
        wdWindowStateMinimize = 2,
        wdWindowStateNormal = 0
    }
}
