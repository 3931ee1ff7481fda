// Writes a real PNG file of a given size, all black (the stand-in's textures draw nothing): used by
// Texture2D.EncodeToPNG.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
  internal static class BlankPng
  {
    /// <summary>
    /// Unlike Unity's EncodeToPNG, which encodes the texture's pixels, this always yields an
    /// all-black 8-bit RGB image of the given size.
    /// </summary>
    internal static byte[] Encode(int width, int height)
    {
      MemoryStream raw = new MemoryStream();
      using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
      {
        byte[] row = new byte[1 + width * 3];
        for (int y = 0; y < height; y++)
          z.Write(row, 0, row.Length);
      }
      MemoryStream png = new MemoryStream();
      png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
      byte[] header = new byte[13];
      PutInt(header, 0, width);
      PutInt(header, 4, height);
      header[8] = 8;
      header[9] = 2;
      Chunk(png, "IHDR", header);
      Chunk(png, "IDAT", raw.ToArray());
      Chunk(png, "IEND", new byte[0]);
      return png.ToArray();
    }

    static void PutInt(byte[] buffer, int at, int value)
    {
      buffer[at] = (byte)(value >> 24);
      buffer[at + 1] = (byte)(value >> 16);
      buffer[at + 2] = (byte)(value >> 8);
      buffer[at + 3] = (byte)value;
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
      byte[] head = new byte[8];
      PutInt(head, 0, data.Length);
      Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
      byte[] crc = new byte[4];
      PutInt(crc, 0, (int)Crc(head, data));
      png.Write(head, 0, 8);
      png.Write(data, 0, data.Length);
      png.Write(crc, 0, 4);
    }

    // CRC-32 of the chunk type and data, as the PNG format asks.
    static uint Crc(byte[] head, byte[] data)
    {
      uint c = 0xffffffff;
      for (int i = 4; i < 8 + data.Length; i++)
      {
        c ^= i < 8 ? head[i] : data[i - 8];
        for (int k = 0; k < 8; k++)
          c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
      }
      return ~c;
    }
  }
}
