using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ACtrls
{
    internal enum AFadeDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
        Blend,
    }

    public enum TextHAlignment
    {
        Left,
        Center,
        Right
    }

    public enum TextVAlignment
    {
        Top,
        Middle,
        Bottom
    }

    /// <summary>  
    /// Source Constant Alpha enumeration  
    /// </summary>  
    public enum SourceConstantAlpha : byte
    {
        /// <summary>  
        /// Transparent  
        /// </summary>  
        Transparent = 0,

        /// <summary>  
        /// Opaque  
        /// </summary>  
        Opaque = 255,
    }

    /// <summary>  
    /// Alpha Format Operation enumeration  
    /// </summary>  
    public enum AlphaFormat : byte
    {
        /// <summary>  
        /// Use this flag when the source bitmap has an alpha channel (that is, each pixel has its own alpha value).   
        /// In this case, the source bitmap must be a 32-bit per pixel (bpp) bitmap with 8 bits per channel, and each   
        /// pixel is premultiplied by its own alpha value.   
        /// </summary>  
        AC_SRC_ALPHA = 0x01,
    }

    /// <summary>  
    /// Blend Operation enumeration  
    /// </summary>  
    public enum BlendOperation : byte
    {
        /// <summary>  
        /// Add source to destination. For 32-bits per pixel (bpp) source bitmaps, per-pixel alpha   
        /// values are ignored.  
        /// </summary>  
        AC_SRC_OVER = 0x00,
    }

    public enum BlendFlags : byte
    {
        Zero = 0
    }

    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone = 0,
        BufferDisposalFlagGlobalFree = 1,
        BufferDisposalFlagCoTaskMemFree = 2,
        BufferDisposalFlagUnmapView = 3
    }

    public enum InterpolationHint
    {
        InterpolationHintDefault = 0,
        InterpolationHintNearestNeighbor,
        InterpolationHintBilinear,
        InterpolationHintAveraging,
        InterpolationHintBicubic
    }

    public enum PixelFormatID : int
    {
        PixelFormatDontCare = 0
    }

    [ComImport, ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
    public interface IImagingFactory
    {
        uint CreateImageFromStream();
        uint CreateImageFromFile(string filename, out IImage image);
        uint CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
        public UInt32 GuidPart1;
        public UInt32 GuidPart2;
        public UInt32 GuidPart3;
        public UInt32 GuidPart4;
        public PixelFormatID pixelFormat;
        public UInt32 Width;
        public UInt32 Height;       // in pixels  
        public UInt32 TileWidth;
        public UInt32 TileHeight;   // in pixels  
        public double Xdpi;
        public double Ydpi;
        public UInt32 Flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    [ComImport, ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    public interface IImage
    {
        uint GetPhysicalDimension(out Size size);
        uint GetImageInfo(out ImageInfo info);
        uint SetImageFlags(uint flags);
        uint Draw(IntPtr hdc, ref Rectangle dstRect, object srcRect);
        uint PushIntoSink();
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
    }
}
