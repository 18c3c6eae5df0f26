// Stand-in for the UnityEngine API: textures, render textures and cameras (no renderer: nothing is drawn).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
        internal Color[] m_Pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        internal override void Release()
        {
            m_Pixels = null;
        }

        /// <summary>
        /// Copies a block of pixels; rows are counted from the bottom, as in the engine.
        /// </summary>
        internal static void CopyBlock(Color[] source, int nSourceWidth, int nSourceX, int nSourceY, Color[] dest, int nDestWidth, int nDestX, int nDestY, int nWidth, int nHeight)
        {
            for (int nRow = 0; nRow < nHeight; nRow++)
                Array.Copy(source, (nSourceY + nRow) * nSourceWidth + nSourceX, dest, (nDestY + nRow) * nDestWidth + nDestX, nWidth);
        }
    }

    public class Texture2D : Texture
    {
        private static uint[] m_CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height)
        {
        }

        /// <summary>
        /// Reads a block of the active render texture into this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            CopyBlock(rt.m_Pixels, rt.width, (int)source.x, (int)source.y, m_Pixels, width, destX, destY, (int)source.width, (int)source.height);
        }

        /// <summary>
        /// Uploads to the graphics card in the engine; the pixels here are already where they are read.
        /// </summary>
        public void Apply()
        {
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] pixels = new Color[blockWidth * blockHeight];
            CopyBlock(m_Pixels, width, x, y, pixels, blockWidth, 0, 0, blockWidth, blockHeight);
            return pixels;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CopyBlock(colors, blockWidth, 0, 0, m_Pixels, width, x, y, blockWidth, blockHeight);
        }

        /// <summary>
        /// A PNG file (8 bit RGB) of the texture, top row first.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[(width * 3 + 1) * height];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;   // filter type: none
                for (int x = 0; x < width; x++)
                {
                    Color c = m_Pixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                }
            }
            MemoryStream idat = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(idat, CompressionLevel.Fastest))
                zlib.Write(raw, 0, raw.Length);

            byte[] ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(0), width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8;    // bit depth
            ihdr[9] = 2;    // colour type: RGB

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f)
        {
            return (byte)(Math.Clamp(f, 0f, 1f) * 255f + 0.5f);
        }

        private static void WriteChunk(Stream stream, string sType, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk.AsSpan(0), data.Length);
            Encoding.ASCII.GetBytes(sType, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < data.Length + 8; i++)
                crc = m_CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), crc ^ 0xFFFFFFFFu);
            stream.Write(chunk, 0, chunk.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }
    }

    public class Camera : Component
    {
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// The first camera of the scene.
        /// </summary>
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(); }
        }

        public static Camera[] allCameras
        {
            get { return PlayerLoop.m_Components.OfType<Camera>().ToArray(); }
        }

        /// <summary>
        /// There is no renderer: the target texture keeps what it holds.
        /// </summary>
        public void Render()
        {
        }
    }
}
