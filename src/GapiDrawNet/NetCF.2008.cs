/*
 * Structures and flag enumerations that mirror a native graphics library's interface, for passing
 * effect parameters, buffer details, key codes and pixel lists across interop and for reading its
 * result codes. Every struct uses Sequential layout, which places fields in declaration order, so
 * field order must match the native layout. Most enumerations are [Flags] sets whose bits are ORed
 * together into one uint option value.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GapiDrawNet
{
    #region Structures

    /// <summary>
    /// BufferPointer holds a native address, and PixelFormat is kept as a raw uint rather than as
    /// the PixelFormat enum.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BufferInfo
    {
        public uint Width;
        public uint Height;
        public int PitchX;
        public int PitchY;
        public IntPtr BufferPointer;
        public uint PixelFormat;
    }
    /// <summary>
    /// A one-field struct like this still lays out as a single 32-bit value, matching a native
    /// struct with one field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AlphaBltFX
    {
        public uint Opacity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct AlphaBltFastFX
    {
        public uint Opacity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BltFX
    {
        public uint FillColor;           // change in FillColor will fill destination rectangle
        public uint Opacity;             // change in Opacity will blend source with destination for overall bitmap
        /// <summary>
        /// For example, 9000 means 90 degrees and -4500 means 45 degrees the other way.
        /// </summary>
        public int RotationAngle;        // in 0.01 degrees, +- 360
        /// <summary>
        /// For example, 500 halves the size and 2000 doubles it.
        /// </summary>
        public uint RotationScale;       // 1000 = 100%, rotations with scale up / down for >100% & <100% values
        public Point RotationCenter;     // Specify rotation center around which a rotation takes place.
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BltFastFX
    {
        public uint FillColorRef;        // change in FillColorRef will fill source rectangle
        public uint Opacity;             // change in Opacity will blend source with destination for overall bitmap
        public int FXParam1;             // ignored now
        /// <summary>
        /// For example, 0x00FF0000 is a pure red mask, with the top byte left zero.
        /// </summary>
        public uint FXColor1Ref;         // color mask for tint/colorize, 0x00rrggbb none, white bitmap by default, otherwise other bitwise color arithmetical operations applied
        public uint FXOpacity;           // this opacity controls how much resulting effect will be applied to the destination
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FillRectFX
    {
        public uint Opacity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GradientRectFX
    {
        public uint Opacity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FontFX
    {
        public int Tracking;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LineFX
    {
        public uint Opacity;
    }

    /// <summary>
    /// Eight key codes in the order Up, Down, Left, Right, Start, A, B, C; sequential layout ties
    /// each code to its position, so that order must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyList
    {
        public uint Up;
        public uint Down;
        public uint Left;
        public uint Right;
        public uint Start;
        public uint A;
        public uint B;
        public uint C;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PixelFX
    {
        public uint Opacity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Pixel
    {
        public int X;
        public int Y;
        public uint ColorRef;
        /// <summary>
        /// dwFlags takes SetPixelOptions bits, and pixelfx is embedded by value, so each Pixel
        /// holds its opacity inline.
        /// </summary>
        public SetPixelOptions dwFlags;
        public PixelFX pixelfx;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PixelNode
    {
        public Pixel pixel;
        /// <summary>
        /// pNext is a raw pointer to the next node, so nodes chain into a linked list in unmanaged
        /// memory; the field needs unsafe code enabled to compile.
        /// </summary>
        public unsafe PixelNode* pNext;
    }

    #endregion

    #region Enumerations

    /// <summary>
    /// Options combine by bitwise OR; for example, Opacity | MirrorLeftRight gives 0x0011.
    /// </summary>
    [Flags]
    public enum AlphaBltOptions : uint
    {
        Opacity = 0x0001,
        MirrorLeftRight = 0x0010,
        MirrorUpDown = 0x0020,
    }
    [Flags]
    public enum AlphaBltFastOptions : uint
    {
        Opacity = 0x0001,
    }

    [Flags]
    public enum BltOptions : uint
    {
        /// <summary>
        /// Bits 0x01 to 0x04 cover keying, fill and opacity, 0x10 and 0x20 mirroring, and 0x100 to
        /// 0x400 rotation; for example, Opacity | RotationAngle gives 0x104.
        /// </summary>
        KeySource = 0x01,
        ColorFill = 0x02,
        Opacity = 0x04,
        MirrorLeftRight = 0x10,
        MirrorUpDown = 0x20,
        RotationAngle = 0x0100,
        RotationScale = 0x0200,
        RotationCenter = 0x0400,
    }

    [Flags]
    public enum BltFastOptions : uint
    {
        KeySource = 0x01,
        ColorFill = 0x02,
        Opacity = 0x04,
        FxOpacity = 0x08,
        Multiply = 0x10,
        Screen = 0x20,
        Overlay = 0x40,
        Tint = 0x0100,
        Colorize = 0x0200,
    }

    /// <summary>
    /// Bits 0x0001 to 0x0800 share their values with SurfaceOptions, so VideoMemory is 0x0200 in
    /// both enums.
    /// </summary>
    [Flags]
    public enum CreateSurfaceOptions : uint
    {
        Clear = 0x0001,
        Alpha = 0x0002,
        NoCoordsCheck = 0x0004, // disable parameter x and y checking when GetSize  
        SystemMemory = 0x0100,
        VideoMemory = 0x0200,
        LocalVideoMemory = 0x0400,
        NonLocalVideoMemory = 0x0800,
    }

    [Flags]
    public enum CreateFontOptions : uint
    {
        Tracking = 0x0001,
        SimpleBitmap = 0x0002,
    }

    /// <summary>
    /// This enum is not marked [Flags], though each mode sits on its own bit.
    /// </summary>
    public enum DisplayMode : uint
    {
        Normal = 0x1,
        Rotate90CCW = 0x2,
        Rotate90CW = 0x4,
        Rotate180 = 0x8
    };

    [Flags]
    public enum DrawLineOptions : uint
    {
        Opacity = 0x1,
        AntiAlias = 0x2,
    }

    [Flags]
    public enum DrawTextOptions : uint
    {
        Left = 0x0001,
        Center = 0x0002,
        Right = 0x0004,
    }

    [Flags]
    public enum FillRectOptions : uint
    {
        Opacity = 0x0001,
    }

    /// <summary>
    /// Ok is zero, and most other codes have the top byte 0xC8, so they stay large unsigned values;
    /// read into an int, they would be negative.
    /// </summary>
    public enum GapiResult : uint
    {
        Ok = 0x00000000,
        OutOfMemory = 0x00000001,
        InvalidParams = 0x00000002,
        NotLocked = 0xC8000010,
        NoDC = 0xC8000020,
        LockedDC = 0xC8000030,
        CantCreateDC = 0xC8000040,
        BitmapWriteError = 0xC8000050,
        BitmapNotFound = 0xC8000060,
        InvalidBitmap = 0xC8000070,
        NotInitialized = 0xC8000080,
        InvalidSurfaceType = 0xC8000090,
        IncompatiblePrimary = 0xC80000A0,
        PrimarySurfaceAlreadyExists = 0xC80000B0,
        LockedSurfaces = 0xC80000C0,
        LockedKeys = 0xC80000D0,
        InvalidRect = 0xC80000E0,
        FrameTimeOverflow = 0x48AFF670,
        InvalidMode = 0xC8000100,
        UnsupportedMode = 0xC8000110,
        NoGapi = 0xC8000120,
        NoVideoHardware = 0xC8000130,
        NoVideoSurface = 0xC8000140,
        SurfaceLost = 0xC8000150,
        SurfaceBusy = 0xC8000160,
        ReadonlySurface = 0xC8000170,
    }

    /// <summary>
    /// Opacity combines with a direction bit; for example, Opacity | LeftToRight gives 0x0041.
    /// </summary>
    [Flags]
    public enum GradientRectOptions : uint
    {
        Opacity = 0x0001,
        TopToBottom = 0x0010,
        BottomToTop = 0x0020,
        LeftToRight = 0x0040,
        RightToLeft = 0x0080
    }

    [Flags]
    public enum OpenDisplayOptions : uint
    {
        FullScreen = 0x0010,
        Window = 0x0020,
        BackBufferSystemMemory = 0x0040,
        BackBufferVideoMemory = 0x0080,
        QuarterSize = 0x0100, // Scale twice to the GAPI and back to the screen  
        VSync = 0x1000,
    }

    [Flags]
    public enum RgbaSurfaceOptions : uint
    {
        Clear = 0x0001,
        Surface12Bit = 0x0010,
        Surface32Bit = 0x0020,
        SystemMemory = 0x0100
    }

    [Flags]
    public enum SetPixelOptions : uint
    {
        Opacity = 0x00000001,
        Disabled = 0x000000100,
        FixedPoint = 0x00001000,
    }

    [Flags]
    public enum VideoHardwareFlags : uint
    {
        VideoMemoryEnabled = 0x0001,
        VSync = 0x0010,
    }

    /// <summary>
    /// Shares its low bits with CreateSurfaceOptions and adds Locked, VideoLocked, Primary and Gdi
    /// on bits 0x1000 to 0x8000.
    /// </summary>
    [Flags]
    public enum SurfaceOptions : uint
    {
        Clear = 0x0001,
        Alpha = 0x0002,
        // Disable parameter x and y checking when GetSize
        NoCoordsCheck = 0x0004,
        SystemMemory = 0x0100,
        VideoMemory = 0x0200,
        LocalVideoMemory = 0x0400,
        NonLocalVideoMemory = 0x0800,
        Locked = 0x1000,
        VideoLocked = 0x2000,
        Primary = 0x4000,
        Gdi = 0x8000,
    }

    [Flags]
    public enum SaveSurfaceOptions : uint
    {
        Bmp = 0x0001,
        Png = 0x0002
    }

    /// <summary>
    /// Each A format is its base format shifted left four bits, so Rgb565 (0x0004) becomes Rgb565A
    /// (0x0040).
    /// </summary>
    public enum PixelFormat : uint
    {
        Rgb444 = 0x0001,
        Rgb555 = 0x0002,
        Rgb565 = 0x0004,
        Rgb444A = 0x0010,
        Rgb555A = 0x0020,
        Rgb565A = 0x0040
    }

    #endregion
}
