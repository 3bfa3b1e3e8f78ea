/*
 * Declares the slice of Excel's COM object model this program calls: Application leads to
 * Workbooks, a Workbook to its Sheets, a worksheet to Range objects, and a Range to its Borders,
 * Font and Interior. Every interface here is a dispatch interface, so each member is invoked
 * through IDispatch by its DispId rather than by declaration slot. Arguments and results marked
 * Struct travel as VARIANTs, and interface results travel as COM pointers. The enums hold Excel's
 * own constant values, which reach Excel unchanged, so none may be renumbered.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    // Downsized from /Shared/SupportFiles/Microsoft.Office.Interop.Excel.dll for distribution
    // NOTE: Order IS important for COM CoClasses!

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlBordersIndex")]
    public enum XlBordersIndex
    {
        /// <summary>
        /// Values follow Excel's numbering, not declaration order, and the Borders indexer passes
        /// them on as they are, so a new member must copy Excel's number exactly.
        /// </summary>
        xlInsideHorizontal = 12,
        xlInsideVertical = 11,
        xlDiagonalDown = 5,
        xlDiagonalUp = 6,
        xlEdgeBottom = 9,
        xlEdgeLeft = 7,
        xlEdgeRight = 10,
        xlEdgeTop = 8,
    }

    /// <summary>
    /// The two-argument TypeIdentifier gives a type library scope and a full type name, letting the
    /// runtime treat this enum as the same type as a declaration with that identity in another
    /// assembly.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlCalculation")]
    public enum XlCalculation
    {
        /// <summary>
        /// Application.Calculation is typed with this enum, so these ints, or any other int cast to
        /// it, are sent as they are.
        /// </summary>
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2,
    }

    /// <summary>
    /// ComImport with a Guid binds each interface to an existing COM interface, and the
    /// argument-free TypeIdentifier lets the runtime match it by that Guid to equivalent
    /// declarations elsewhere.
    /// </summary>
    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface _Worksheet
    {
        /// <summary>
        /// Cells is the whole sheet as one Range, and indexing it with a one-based row and column
        /// reaches a single cell.
        /// </summary>
        [DispId(238)]
        Range Cells
        {
            // InternalCall marks accessors and methods that have no managed body, because the
            // runtime's COM call path supplies them.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(238)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The Range property, so get_Range("A1") or get_Range(cell1, cell2) returns a range;
        /// Cell2 is optional.
        /// </summary>
        [DispId(197)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Range get_Range([MarshalAs(UnmanagedType.Struct), In] object Cell1, [Optional, MarshalAs(UnmanagedType.Struct), In] object Cell2);

    }

    /// <summary>
    /// Worksheet carries the same Guid as _Worksheet and adds nothing, so a Worksheet reference
    /// reaches Cells and get_Range through the inherited declarations.
    /// </summary>
    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Worksheet : _Worksheet
    {
    }

    [ComImport]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Application
    {
        /// <summary>
        /// Workbooks is the route to creating or opening a workbook through this Application.
        /// </summary>
        [DispId(572)]
        Workbooks Workbooks
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(572)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(316)]
        XlCalculation Calculation
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(316)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(316)]
            [param: In]
            set;
        }

        [DispId(558)]
        bool Visible
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(558)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(558)]
            [param: In]
            set;
        }
    }

    [ComImport]
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Workbook
    {
        /// <summary>
        /// Worksheets returns the workbook's Sheets collection, where a sheet is reached by index
        /// or added.
        /// </summary>
        [DispId(494)]
        Sheets Worksheets
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(494)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport]
    [Guid("000208D7-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Sheets : System.Collections.IEnumerable
    {
        /// <summary>
        /// Before, After, Count and Type are all optional and go out as VARIANTs. The new sheet
        /// comes back as a plain IDispatch object, so the caller must cast it to a sheet interface
        /// before using Cells or get_Range.
        /// </summary>
        [DispId(181)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([Optional, MarshalAs(UnmanagedType.Struct), In] object Before, [Optional, MarshalAs(UnmanagedType.Struct), In] object After, [Optional, MarshalAs(UnmanagedType.Struct), In] object Count, [Optional, MarshalAs(UnmanagedType.Struct), In] object Type);

        /// <summary>
        /// A sheet by its one-based number or its name.
        /// </summary>
        [DispId(0)]
        [IndexerName("_Default")]
        object this[[MarshalAs(UnmanagedType.Struct), In] object Index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }

    /// <summary>
    /// Add and Open only; Add's Template argument may be left out to get a default new workbook.
    /// </summary>
    [ComImport]
    [Guid("000208DB-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [DefaultMember("_Default")]
    public interface Workbooks : System.Collections.IEnumerable
    {
        /// <summary>
        /// LCIDConversion(1) makes the marshaler insert the calling thread's locale as the
        /// unmanaged argument after Template, so managed callers pass Template alone.
        /// </summary>
        [DispId(181)]
        [LCIDConversion(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Workbook Add([Optional, MarshalAs(UnmanagedType.Struct), In] object Template);

        /// <summary>
        /// Only Filename is declared, and it is marshaled as a BSTR.
        /// </summary>
        [DispId(1923)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Workbook Open([MarshalAs(UnmanagedType.BStr), In] string Filename);

    }

    /// <summary>
    /// Dispatch interface: calls go by DispId, so members need not follow Excel's vtable order.
    /// </summary>
    [Guid("00020846-0000-0000-C000-000000000046")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Range : System.Collections.IEnumerable
    {
        /// <summary>
        /// Borders is indexed by XlBordersIndex to reach one edge or inner line of the range, whose
        /// LineStyle is then set.
        /// </summary>
        [DispId(435)]
        Borders Borders
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(435)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Clear and Delete hand back Excel's result as a VARIANT object, and Delete's Shift may be
        /// left out.
        /// </summary>
        [DispId(111)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        object Clear();

        /// <summary>
        /// Default member with DispId 0; row and column indices are relative to this range. The
        /// cell comes back late-bound, as embedded interop types give it.
        /// </summary>
        [DispId(0)]
        [IndexerName("_Default")]
        dynamic this[[Optional, MarshalAs(UnmanagedType.Struct), In] object RowIndex, [Optional, MarshalAs(UnmanagedType.Struct), In] object ColumnIndex]
        {
            // Because the getter returns dynamic, members used on a cell, such as Value, bind at
            // run time, and a wrong member name fails only when that line runs.
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(0)]
            get;
            [DispId(0)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [param: In]
            [param: Optional]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        [DispId(117)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        object Delete([Optional, MarshalAs(UnmanagedType.Struct), In] object Shift);

        /// <summary>
        /// Font formats every cell of the range through one call.
        /// </summary>
        [DispId(146)]
        Font Font
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(146)]
            get;
        }

        [DispId(129)]
        Interior Interior
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(129)]
            get;
        }

        /// <summary>
        /// get_Value and set_Value share DispId 6 with the Value property below. They are the forms
        /// that carry RangeValueDataType, and set_Value takes that argument first and the new value
        /// second as p1.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [SpecialName]
        object get_Value([Optional, MarshalAs(UnmanagedType.Struct), In] object RangeValueDataType);

        [SpecialName]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(6)]
        void set_Value([Optional, MarshalAs(UnmanagedType.Struct), In] object RangeValueDataType, [Optional, MarshalAs(UnmanagedType.Struct), In] object p1);

        /// <summary>
        /// Value without its optional argument; an object[,] fills a range of the same shape.
        /// </summary>
        [DispId(6)]
        object Value
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            // The setter sends the whole value as one VARIANT, so an array fills many cells in a
            // single dispatch call instead of one call per cell.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

    }

    [Guid("00020855-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Borders : System.Collections.IEnumerable
    {
        /// <summary>
        /// Each index names one edge or inner line and gives one Border whose LineStyle can be set
        /// alone.
        /// </summary>
        [IndexerName("_Default")]
        [DispId(0)]
        Border this[[In] XlBordersIndex Index]
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

    }

    [Guid("00020870-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Interior
    {
        /// <summary>
        /// Color is typed object and marshaled as a VARIANT, so any numeric colour can be assigned,
        /// and a value read back must be converted by the caller.
        /// </summary>
        [DispId(99)]
        object Color
        {
            [DispId(99)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(99)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }

    [Guid("0002084D-0000-0000-C000-000000000046")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface Font
    {
        /// <summary>
        /// Bold and Size are object VARIANTs as well, so a caller assigns a bool or a number and
        /// converts whatever is read back.
        /// </summary>
        [DispId(96)]
        object Bold
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(96)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(96)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        [DispId(104)]
        object Size
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(104)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(104)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }

    /// <summary>
    /// No member declared here takes XlHAlign, so its values reach Excel only through a late-bound
    /// cell or an object-typed member.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlHAlign")]
    public enum XlHAlign   //  Name="XlHAlign"
    {
        xlHAlignCenter = -4108, // (0xFFFFEFF4)
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignDistributed = -4117, // (0xFFFFEFEB)
        xlHAlignFill = 5,
        xlHAlignGeneral = 1,
        xlHAlignJustify = -4130, // (0xFFFFEFDE)
        xlHAlignLeft = -4131, // (0xFFFFEFDD)
        xlHAlignRight = -4152, // (0xFFFFEFC8)
    }

    /// <summary>
    /// Border.LineStyle is typed object, so a member of this enum is boxed into a VARIANT, and its
    /// int value is what Excel receives.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlLineStyle")]
    public enum XlLineStyle
    {
        xlContinuous = 1,
        xlDash = -4115,
        xlDashDot = 4,
        xlDashDotDot = 5,
        xlDot = -4118,
        xlDouble = -4119,
        xlSlantDashDot = 13,
        xlLineStyleNone = -4142,
    }

    [Guid("00020854-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface Border
    {
        [DispId(119)]
        object LineStyle
        {
            [DispId(119)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            [DispId(119)]
            set;
        }
    }
}
