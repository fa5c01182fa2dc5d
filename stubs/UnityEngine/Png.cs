// Stand-in for the Unity engine: the PNG coding behind Texture2D.EncodeToPNG and WWW.texture
// (8-bit, non-interlaced images), and the CRC-32 it needs.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Crc32
    {
        static readonly uint[] s_Table = MakeTable();

        static uint[] MakeTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        internal static uint Update(uint crc, byte[] data, int offset, int count)
        {
            uint c = crc ^ 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) c = s_Table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        internal static int Of(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return unchecked((int)Update(0, bytes, 0, bytes.Length));
        }
    }

    /// <summary>Pixels are RGBA bytes with row 0 at the bottom, as Unity's textures count rows.</summary>
    internal static class Png
    {
        static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(int width, int height, byte[] rgba, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                    raw.Write(rgba, (y * width + x) * 4, channels);
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(s_Signature, 0, s_Signature.Length);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            Buffer.BlockCopy(data, 0, body, 4, data.Length);
            var word = new byte[4];
            BigEndian(word, 0, data.Length);
            s.Write(word, 0, 4);
            s.Write(body, 0, body.Length);
            BigEndian(word, 0, unchecked((int)Crc32.Update(0, body, 0, body.Length)));
            s.Write(word, 0, 4);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static int ReadBigEndian(byte[] b, int at)
        {
            return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        }

        /// <summary>Reads an 8-bit, non-interlaced PNG (grey, RGB, palette, grey+alpha, RGBA);
        /// false for anything else.</summary>
        internal static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba, out bool alpha)
        {
            width = height = 0;
            rgba = null;
            alpha = false;
            if (data == null || data.Length < 33) return false;
            for (int i = 0; i < s_Signature.Length; i++)
                if (data[i] != s_Signature[i]) return false;

            int colorType = -1;
            byte[] palette = null, transparency = null;
            var packed = new MemoryStream();
            int at = 8;
            try
            {
                while (at + 8 <= data.Length)
                {
                    int length = ReadBigEndian(data, at);
                    string type = Encoding.ASCII.GetString(data, at + 4, 4);
                    int body = at + 8;
                    if (length < 0 || body + length > data.Length) return false;
                    if (type == "IHDR")
                    {
                        width = ReadBigEndian(data, body);
                        height = ReadBigEndian(data, body + 4);
                        colorType = data[body + 9];
                        if (data[body + 8] != 8 || data[body + 12] != 0) return false;
                    }
                    else if (type == "PLTE") palette = Slice(data, body, length);
                    else if (type == "tRNS") transparency = Slice(data, body, length);
                    else if (type == "IDAT") packed.Write(data, body, length);
                    else if (type == "IEND") break;
                    at = body + length + 4;
                }
                int channels = colorType == 0 || colorType == 3 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
                if (channels == 0 || width <= 0 || height <= 0 || (long)width * height > 1 << 26) return false;
                if (colorType == 3 && palette == null) return false;

                int stride = width * channels;
                var raw = new byte[(stride + 1) * height];
                packed.Position = 0;
                using (var z = new ZLibStream(packed, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                    if (read < raw.Length) return false;
                }

                var rows = new byte[stride * height];
                for (int y = 0; y < height; y++)
                {
                    int filter = raw[y * (stride + 1)];
                    for (int i = 0; i < stride; i++)
                    {
                        int x = raw[y * (stride + 1) + 1 + i];
                        int a = i >= channels ? rows[y * stride + i - channels] : 0;
                        int b = y > 0 ? rows[(y - 1) * stride + i] : 0;
                        int c = i >= channels && y > 0 ? rows[(y - 1) * stride + i - channels] : 0;
                        switch (filter)
                        {
                            case 0: break;
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) / 2; break;
                            case 4: x += Paeth(a, b, c); break;
                            default: return false;
                        }
                        rows[y * stride + i] = (byte)x;
                    }
                }

                alpha = colorType == 4 || colorType == 6 || transparency != null;
                rgba = new byte[width * height * 4];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int src = y * stride + x * channels;
                        int dst = ((height - 1 - y) * width + x) * 4;
                        byte r, g, bl, al = 255;
                        switch (colorType)
                        {
                            case 0:
                                r = g = bl = rows[src];
                                if (transparency != null && transparency.Length >= 2 && rows[src] == transparency[1]) al = 0;
                                break;
                            case 2:
                                r = rows[src]; g = rows[src + 1]; bl = rows[src + 2];
                                if (transparency != null && transparency.Length >= 6 && r == transparency[1] && g == transparency[3] && bl == transparency[5]) al = 0;
                                break;
                            case 3:
                                int p = rows[src];
                                if (p * 3 + 2 >= palette.Length) return false;
                                r = palette[p * 3]; g = palette[p * 3 + 1]; bl = palette[p * 3 + 2];
                                if (transparency != null && p < transparency.Length) al = transparency[p];
                                break;
                            case 4:
                                r = g = bl = rows[src]; al = rows[src + 1];
                                break;
                            default:
                                r = rows[src]; g = rows[src + 1]; bl = rows[src + 2]; al = rows[src + 3];
                                break;
                        }
                        rgba[dst] = r;
                        rgba[dst + 1] = g;
                        rgba[dst + 2] = bl;
                        rgba[dst + 3] = al;
                    }
                return true;
            }
            catch (InvalidDataException) { return false; }
        }

        static byte[] Slice(byte[] data, int at, int length)
        {
            var part = new byte[length];
            Buffer.BlockCopy(data, at, part, 0, length);
            return part;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
