using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DorneVex.Utils;

/// <summary>
/// Fast pixel reading of a bitmap: <see cref="LockBits"/> copies the pixels out once,
/// <see cref="GetPixel"/> reads the copy, <see cref="UnlockBits"/> releases the bitmap.
/// </summary>
public class LockBitmap
{
    private readonly Bitmap _source;
    private BitmapData _data;
    private byte[] _pixels;

    public LockBitmap(Bitmap source)
    {
        _source = source;
        Width = source.Width;
        Height = source.Height;
    }

    public int Width { get; }

    public int Height { get; }

    public void LockBits()
    {
        _data = _source.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        _pixels = new byte[Math.Abs(_data.Stride) * Height];
        Marshal.Copy(_data.Scan0, _pixels, 0, _pixels.Length);
    }

    public void UnlockBits()
    {
        if (_data == null) return;
        _source.UnlockBits(_data);
        _data = null;
    }

    public Color GetPixel(int x, int y)
    {
        // 32bpp ARGB is stored as B, G, R, A.
        var i = y * Math.Abs(_data.Stride) + x * 4;
        return Color.FromArgb(_pixels[i + 3], _pixels[i + 2], _pixels[i + 1], _pixels[i]);
    }
}
