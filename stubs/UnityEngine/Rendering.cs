// Stand-in for the Unity engine: textures with pixels (PNG through ImageSharp), render textures, sprites, materials and fonts.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using ImageSharpImage = SixLabors.ImageSharp.Image;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixels are kept row by row from the bottom row up, as GetPixels32 returns them.
    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;
        private readonly TextureFormat _format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored here, unlike Unity, which builds a mip chain when it is
        /// true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            _format = format;
            _pixels = new Color32[width * height];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        public Color GetPixel(int x, int y)
        {
            return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// Empty here, since pixels live only in the array. Unity uses Apply to upload pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x;
                    int sy = (int)source.y + y;
                    if (sx < from.width && sy < from.height)
                    {
                        var c = from.pixels[sy * from.width + sx];
                        if (_format == TextureFormat.RGB24)
                        {
                            c.a = 255;
                        }
                        SetPixel(destX + x, destY + y, c);
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            using (var image = new SixLabors.ImageSharp.Image<Rgba32>(width, height))
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var c = _pixels[(height - 1 - y) * width + x];
                        image[x, y] = new Rgba32(c.r, c.g, c.b, c.a);
                    }
                }
                using (var stream = new MemoryStream())
                {
                    var colorType = _format == TextureFormat.RGB24 ? PngColorType.Rgb : PngColorType.RgbWithAlpha;
                    image.SaveAsPng(stream, new PngEncoder { ColorType = colorType });
                    return stream.ToArray();
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var image = ImageSharpImage.Load<Rgba32>(data))
                {
                    width = image.Width;
                    height = image.Height;
                    _pixels = new Color32[width * height];
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            var p = image[x, y];
                            _pixels[(height - 1 - y) * width + x] = new Color32(p.R, p.G, p.B, p.A);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public sealed class RenderTexture : Texture
    {
        internal readonly Color32[] pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Empty here: the pixel array stays allocated, unlike Unity, which frees the texture's GPU
        /// memory.
        /// </summary>
        public void Release()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot and pixelsPerUnit arguments are dropped, unlike Unity, which stores both on
        /// the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Material : Object
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public class Font : Object
    {
        /// <summary>
        /// Empty here: no glyphs are prepared, unlike Unity, which adds them to the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }
    }
}
