// Part of the ZXing.Net.Mobile.Forms stand-in: reads the camera frames the host hands in, PNG files
// with 8-bit grey, RGB or RGBA pixels, not interlaced.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZXing.Net.Mobile.Forms
{
    internal class Png
    {
        public int Width;
        public int Height;
        public byte[] Pixels;
        public RGBLuminanceSource.BitmapFormat Format;

        public static Png Read(string file)
        {
            var bytes = File.ReadAllBytes(file);
            if (bytes.Length < 8 || BinaryPrimitives.ReadUInt64BigEndian(bytes) != 0x89504E470D0A1A0A)
                throw new InvalidDataException("Not a PNG file: " + file);
            var png = new Png();
            int channels = 0;
            var compressed = new MemoryStream();
            for (int at = 8; at + 8 <= bytes.Length;)
            {
                int length = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(at));
                var type = Encoding.ASCII.GetString(bytes, at + 4, 4);
                var data = bytes.AsSpan(at + 8, length);
                // 12 is the 4-byte length, 4-byte type and 4-byte CRC around the data; the CRC is
                // skipped and never checked, unlike a full PNG decoder.
                at += 12 + length;
                if (type == "IHDR")
                {
                    png.Width = BinaryPrimitives.ReadInt32BigEndian(data);
                    png.Height = BinaryPrimitives.ReadInt32BigEndian(data.Slice(4));
                    byte bitDepth = data[8], colorType = data[9], interlace = data[12];
                    (channels, png.Format) = colorType switch
                    {
                        0 => (1, RGBLuminanceSource.BitmapFormat.Gray8),
                        2 => (3, RGBLuminanceSource.BitmapFormat.RGB24),
                        6 => (4, RGBLuminanceSource.BitmapFormat.RGBA32),
                        _ => (0, RGBLuminanceSource.BitmapFormat.Unknown)
                    };
                    if (bitDepth != 8 || channels == 0 || interlace != 0)
                        throw new NotSupportedException("Only 8-bit grey, RGB or RGBA PNG without interlacing is read.");
                }
                else if (type == "IDAT")
                    compressed.Write(data);
                else if (type == "IEND")
                    break;
            }
            if (channels == 0)
                throw new InvalidDataException("PNG without IHDR: " + file);

            int stride = png.Width * channels;
            var raw = new byte[png.Height * (stride + 1)];
            compressed.Position = 0;
            using (var zlib = new ZLibStream(compressed, CompressionMode.Decompress))
                zlib.ReadExactly(raw);

            png.Pixels = new byte[png.Height * stride];
            for (int y = 0; y < png.Height; y++)
            {
                byte filter = raw[y * (stride + 1)];
                int src = y * (stride + 1) + 1, dst = y * stride;
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? png.Pixels[dst + x - channels] : 0;
                    int b = y > 0 ? png.Pixels[dst + x - stride] : 0;
                    int c = x >= channels && y > 0 ? png.Pixels[dst + x - stride - channels] : 0;
                    int predictor = filter switch
                    {
                        0 => 0,
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => throw new InvalidDataException("Bad PNG filter " + filter)
                    };
                    png.Pixels[dst + x] = (byte)(raw[src + x] + predictor);
                }
            }
            return png;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
