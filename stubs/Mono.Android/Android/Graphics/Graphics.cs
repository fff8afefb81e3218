// Stand-in for Android.Graphics of the Android host: bitmaps, canvas, paint, paths and matrices
// handed on to SkiaSharp, so drawing is real and Compress writes real PNG or JPEG files.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    [Flags] public enum PaintFlags { AntiAlias = 1, Dither = 4, UnderlineText = 8 }

    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b, int a) { argb = a << 24 | r << 16 | g << 8 | b; }
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(-1);
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Transparent => new Color(0);
        public int ToArgb() => argb;
        internal SKColor Sk => new SKColor((uint)argb);
    }

    public class Rect : Java.Lang.Object { }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }
        public int Width => Sk.Width;
        public int Height => Sk.Height;
        public enum Config { Argb8888 }
        public enum CompressFormat { Jpeg, Png, Webp }

        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            new Bitmap(new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul)));

        // The part (x, y, width, height) of source, transformed by m onto a bitmap that just holds it.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = (m?.Sk ?? SKMatrix.Identity).MapRect(SKRect.Create(width, height));
            var b = CreateBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), Config.Argb8888);
            using (var c = new SKCanvas(b.Sk))
            using (var p = new SKPaint { IsAntialias = filter })
            {
                c.Translate(-bounds.Left, -bounds.Top);
                if (m != null) c.Concat(m.Sk);
                c.DrawBitmap(source.Sk, SKRect.Create(x, y, width, height), SKRect.Create(width, height), p);
            }
            return b;
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight, SKColorType.Bgra8888, SKAlphaType.Premul),
                new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var f = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
            using (var data = Sk.Encode(f, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
            }
            return true;
        }

        public void EraseColor(int c) => Sk.Erase(new SKColor((uint)c));

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    Sk.SetPixel(x + i, y + j, new SKColor((uint)pixels[offset + j * stride + i]));
        }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize, OutWidth, OutHeight;
        }

        // Null when the data is no image, or when only the bounds were asked for.
        public static Bitmap DecodeStream(Stream s, Rect outPadding, Options opts)
        {
            var bytes = new MemoryStream();
            s.CopyTo(bytes);
            using (var codec = SKCodec.Create(SKData.CreateCopy(bytes.ToArray())))
            {
                if (codec == null) return null;
                // The sample size divides the size as given, so 3 gives a third. Android rounds it
                // down to a power of two and would use 2.
                int n = Math.Max(1, opts?.InSampleSize ?? 1), w = codec.Info.Width / n, h = codec.Info.Height / n;
                if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; }
                if (opts != null && opts.InJustDecodeBounds) return null;
                var full = SKBitmap.Decode(codec);
                return new Bitmap(n == 1 ? full : full.Resize(new SKImageInfo(w, h), new SKSamplingOptions(SKFilterMode.Linear)));
            }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;
        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.Sk); }
        public void DrawColor(Color color) => sk.DrawColor(color.Sk, SKBlendMode.SrcOver);
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) => sk.DrawBitmap(bitmap.Sk, left, top, paint?.Sk);
        public void DrawPath(Path path, Paint paint) => sk.DrawPath(path.Sk, paint.Sk);
    }

    public class Paint : Java.Lang.Object
    {
        internal readonly SKPaint Sk = new SKPaint();
        public Paint() { }
        /// <summary>
        /// Only the anti-alias flag takes effect. Dither and UnderlineText are dropped.
        /// </summary>
        public Paint(PaintFlags flags) { AntiAlias = flags.HasFlag(PaintFlags.AntiAlias); }
        public enum Style { Fill, Stroke, FillAndStroke }
        public enum Join { Miter, Round, Bevel }
        public enum Cap { Butt, Round, Square }
        public bool AntiAlias { get => Sk.IsAntialias; set => Sk.IsAntialias = value; }
        /// <summary>
        /// The value is stored only and never passed to Skia, so it does not change drawing as it
        /// does on Android.
        /// </summary>
        public bool Dither { get; set; }
        public Color Color { get => new Color((int)(uint)Sk.Color); set => Sk.Color = value.Sk; }
        public float StrokeWidth { get => Sk.StrokeWidth; set => Sk.StrokeWidth = value; }
        public Join StrokeJoin { get => (Join)Sk.StrokeJoin; set => Sk.StrokeJoin = (SKStrokeJoin)value; }
        public Cap StrokeCap { get => (Cap)Sk.StrokeCap; set => Sk.StrokeCap = (SKStrokeCap)value; }
        public void SetStyle(Style style) => Sk.Style = (SKPaintStyle)style;
    }

    public class Path : Java.Lang.Object
    {
        internal readonly SKPath Sk = new SKPath();
        public void Reset() => Sk.Reset();
        public void MoveTo(float x, float y) => Sk.MoveTo(x, y);
        public void LineTo(float x, float y) => Sk.LineTo(x, y);
        public void QuadTo(float x1, float y1, float x2, float y2) => Sk.QuadTo(x1, y1, x2, y2);
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Sk = SKMatrix.Identity;
        public bool PostRotate(float degrees) { Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    // Display only: kept for the views that take it, nothing is painted.
    public class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, BottomTop, LeftRight, RightLeft }
        public GradientDrawable(Orientation orientation, int[] colors) { }
        public void SetCornerRadius(float radius) { }
        public void SetStroke(int width, Color color) { }
    }
}
