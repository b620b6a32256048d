// Stand-in for UnityEngine.Texture2D: holds its size and pixels; reads a PNG's or a JPEG's size, writes real PNGs.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored here; Unity creates the texture in the
        /// given format, with mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        /// <summary>
        /// Coordinates are not checked here; Unity clamps or repeats out-of-range ones by the
        /// texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            _pixels[y * width + x] = color;
        }

        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        // Only the size is read from the image (a PNG's header, a JPEG's frame header); its pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                return LoadJpegSize(data);
            }
            if (data.Length < 24)
            {
                return false;
            }
            for (var i = 0; i < PngSignature.Length; i++)
            {
                if (data[i] != PngSignature[i])
                {
                    return false;
                }
            }
            Resize(ReadInt(data, 16), ReadInt(data, 20));
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var c = _pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    raw.WriteByte(ToByte(c.a));
                }
            }
            var scanlines = raw.ToArray();

            var zlib = new MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x01);
            using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
            {
                deflate.Write(scanlines, 0, scanlines.Length);
            }
            uint a = 1, b = 0;
            foreach (var v in scanlines)
            {
                a = (a + v) % 65521;
                b = (b + a) % 65521;
            }
            WriteInt(zlib, (b << 16) | a);

            var header = new MemoryStream();
            WriteInt(header, (uint)width);
            WriteInt(header, (uint)height);
            // The output is always 8-bit RGBA here, whatever format the texture was made with;
            // Unity's encoded output follows the texture's format.
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);

            var png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", zlib.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            _pixels = new Color[newWidth * newHeight];
        }

        // Walks the JPEG's segments by their lengths to the first frame header (SOF0-SOF15 but for DHT, JPG and DAC), which
        // holds the height, then the width.
        private bool LoadJpegSize(byte[] data)
        {
            for (var i = 2; i + 9 <= data.Length && data[i] == 0xFF; i += 2 + ReadShort(data, i + 2))
            {
                var marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    Resize(ReadShort(data, i + 7), ReadShort(data, i + 5));
                    return true;
                }
            }
            return false;
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static int ReadShort(byte[] data, int offset)
        {
            return (data[offset] << 8) | data[offset + 1];
        }

        private static void WriteInt(Stream stream, uint value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            var crc = 0xFFFFFFFFu;
            foreach (var v in typeAndData)
            {
                crc ^= v;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(stream, (uint)data.Length);
            stream.Write(typeAndData, 0, typeAndData.Length);
            WriteInt(stream, crc ^ 0xFFFFFFFFu);
        }
    }
}
