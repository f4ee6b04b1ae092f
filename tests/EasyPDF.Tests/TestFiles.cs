/*
 * Builds input files for the tests inside one temporary folder. The folder lives as long as the
 * instance and is deleted with its contents on Dispose. PDFs are made with PDFsharp. PNG and JPEG
 * images are assembled byte by byte in memory streams, with small helpers for chunk and segment
 * framing, big-endian lengths and the PNG checksum. Each file is written once and its full path is
 * returned.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace EasyPDF.Tests
{
    /// <summary>
    /// Makes the tests' input files in a temporary folder: PDFs with PDFsharp, and PNG and JPEG
    /// images of one grey colour written byte by byte.
    /// </summary>
    public sealed class TestFiles : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh, uniquely named folder whose name starts with the given
        /// prefix.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("easypdf-tests").FullName;

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        public string Path(string name) => System.IO.Path.Combine(Folder, name);

        /// <summary>
        /// Two pages (A4, then 300 x 400 pt), the given title, opened only with the user password.
        /// </summary>
        public string ProtectedPdf(string name, string userPassword, string title)
        {
            var document = new PdfDocument();
            document.Info.Title = title;
            document.AddPage();
            var second = document.AddPage();
            second.Width = XUnit.FromPoint(300);
            second.Height = XUnit.FromPoint(400);
            document.SecuritySettings.UserPassword = userPassword;
            // Derived from the user password, so the two always differ.
            document.SecuritySettings.OwnerPassword = userPassword + "-owner";
            document.Save(Path(name));
            return Path(name);
        }

        /// <summary>
        /// An 8-bit true-colour PNG.
        /// </summary>
        public string Png(string name, int width, int height)
        {
            // Each row is one filter byte followed by three bytes per pixel. The filter byte stays
            // 0 (no filtering) and only the pixel bytes are set to 128. For 40 x 20 that is 20
            // rows of 121 bytes, 2420 in all.
            var rows = new byte[height * (1 + width * 3)];
            for (int y = 0; y < height; y++)
            {
                Array.Fill(rows, (byte)128, y * (1 + width * 3) + 1, width * 3);
            }

            using var packed = new MemoryStream();
            // leaveOpen is true so packed can still be read after disposing the ZLib stream, which
            // is what flushes the compressed data.
            using (var zlib = new ZLibStream(packed, CompressionLevel.Fastest, true))
            {
                zlib.Write(rows);
            }

            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            // Bit depth 8 and colour type 2 (RGB). The compression, filter and interlace bytes
            // stay 0.
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            File.WriteAllBytes(Path(name), png.ToArray());
            return Path(name);
        }

        /// <summary>
        /// A baseline greyscale JPEG at 72 dpi (or the given one) whose blocks are all mid-grey: each
        /// block codes a DC difference of zero and an end of block, one bit each.
        /// </summary>
        public string Jpeg(string name, int width, int height, int dpi = 72)
        {
            using var jpeg = new MemoryStream();
            jpeg.Write(new byte[] { 0xFF, 0xD8 });
            // Each density is written as a zero high byte followed by (byte)dpi, so only values up
            // to 255 come through.
            WriteSegment(jpeg, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 1, 0, (byte)dpi, 0, (byte)dpi, 0, 0 });
            var quantisation = new byte[65];
            Array.Fill(quantisation, (byte)1, 1, 64);
            WriteSegment(jpeg, 0xDB, quantisation);
            // Height and width each take two big-endian bytes, so sizes above 65535 would be
            // truncated.
            WriteSegment(jpeg, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 });
            WriteSegment(jpeg, 0xC4, HuffmanTable(0x00));
            WriteSegment(jpeg, 0xC4, HuffmanTable(0x10));
            WriteSegment(jpeg, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });

            // Two bits per 8 x 8 block, with partial blocks rounded up. For 20 x 40 that is 3 x 5
            // blocks and 30 bits, so 4 bytes. For 96 x 48 it is 72 blocks, and 144 bits fill 18
            // bytes exactly.
            int bits = ((width + 7) / 8) * ((height + 7) / 8) * 2;
            var data = new byte[(bits + 7) / 8];
            if (bits % 8 != 0)
            {
                // Zero bits code every block, and the spare bits of the last byte are set to 1 as
                // padding. For 30 bits, 2 spare bits make the byte 0xFF >> 6, which is 0x03. The
                // largest possible last byte is 0x7F, so no data byte is ever 0xFF.
                data[^1] = (byte)(0xFF >> (bits % 8));
            }
            jpeg.Write(data);
            jpeg.Write(new byte[] { 0xFF, 0xD9 });
            File.WriteAllBytes(Path(name), jpeg.ToArray());
            return Path(name);
        }

        private static byte[] HuffmanTable(byte classAndId)
        {
            // One symbol (0) with a one-bit code: DC category 0, or AC end of block.
            var table = new byte[18];
            table[0] = classAndId;
            // Byte 1 counts one code of length 1. The other fifteen length counts and the single
            // symbol in the last byte stay 0.
            table[1] = 1;
            return table;
        }

        private static void WriteSegment(Stream stream, byte marker, byte[] body)
        {
            // The two-byte length counts itself, so a 16-byte body gets length 18.
            stream.Write(new byte[] { 0xFF, marker, (byte)((body.Length + 2) >> 8), (byte)(body.Length + 2) });
            stream.Write(body);
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, body.Length);
            stream.Write(length);
            var typeAndBody = new byte[4 + body.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndBody, 0);
            body.CopyTo(typeAndBody, 4);
            stream.Write(typeAndBody);
            var crc = new byte[4];
            // The checksum covers the type and body but not the length field.
            WriteBigEndian(crc, 0, (int)Crc32(typeAndBody));
            stream.Write(crc);
        }

        private static uint Crc32(byte[] bytes)
        {
            // Bitwise CRC-32 with the reflected polynomial, starting from all ones and inverted at
            // the end, as PNG requires.
            uint crc = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }

        private static void WriteBigEndian(byte[] target, int offset, int value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }
    }
}
