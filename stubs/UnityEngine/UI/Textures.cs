// Stands in for the Unity engine: Texture, Texture2D (PNG/JPEG decoded with StbImageSharp, PNG encoded with StbImageWriteSharp), Sprite, TextAsset.
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        internal float m_MipMapBias;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
        public float mipMapBias { get { return m_MipMapBias; } set { m_MipMapBias = value; } }
    }

    public class Texture2D : Texture
    {
        // Pixels row by row from the bottom row up, as Unity keeps them.
        internal Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mip chain are ignored; unlike Unity, there are no mipmap levels and
        /// RGBA32 is the only layout.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
        }

        // Replaces size and pixels with the decoded PNG or JPEG image; false (texture unchanged) when the data is no such image.
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (System.Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
                return false;
            m_Width = image.Width;
            m_Height = image.Height;
            m_Pixels = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                int source = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    int i = source + x * 4;
                    m_Pixels[y * m_Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
            {
                int target = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int i = target + x * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            MemoryStream stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Unlike Unity, the length is not checked against width × height.
        /// </summary>
        public void SetPixels32(Color32[] colors)
        {
            m_Pixels = (Color32[])colors.Clone();
        }

        // The pixels are held as set; there is no GPU copy to update.
        public void Apply() { }
    }

    public class Sprite : Object
    {
        internal Texture2D m_Texture;

        public Texture2D texture { get { return m_Texture; } }

        /// <summary>
        /// Unlike Unity, rect and pivot are dropped, and the sprite keeps only its texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            return sprite;
        }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        /// <summary>
        /// This is always null here, since nothing sets the bytes; Unity gives the asset's content.
        /// </summary>
        public byte[] bytes { get { return m_Bytes; } }
    }
}
