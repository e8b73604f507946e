// Stand-in for the game's backend server: the media it serves (blank PNG images, asset bundles as zips of their assets).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class Media
    {
        static readonly uint[] crcTable = new uint[256];

        static Media()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                crcTable[n] = c;
            }
        }

        /// <summary>A fully transparent RGBA PNG of the given size.</summary>
        public static byte[] BlankPng(int width, int height)
        {
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                // Each row: filter type 0, then four zero bytes a pixel.
                byte[] row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                    zlib.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            WriteInt(header, 0, (uint)width);
            WriteInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>A zip holding one blank 64x64 PNG per asset name.</summary>
        public static byte[] Bundle(JsonArray assets)
        {
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (JsonNode asset in assets)
                {
                    using (Stream entry = archive.CreateEntry((string)asset).Open())
                        entry.Write(BlankPng(64, 64));
                }
            }
            return zip.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] buffer = new byte[4];
            WriteInt(buffer, 0, (uint)data.Length);
            png.Write(buffer);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            png.Write(typeAndData);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            WriteInt(buffer, 0, crc ^ 0xFFFFFFFF);
            png.Write(buffer);
        }

        static void WriteInt(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
