// Stand-in for the FenleRen backend (default pictures): pictures/<name>.png answers a plain 64x64 PNG, the picture
// the app shows for a profile or an event that has none of its own.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [AllowAnonymous]
    public class PicturesController : Controller
    {
        const int Size = 64;

        [HttpGet("pictures/{name}")]
        public IActionResult Get(string name) => File(Png((byte)0xFF, (byte)0x41, (byte)0x6C), "image/png");

        static byte[] Png(byte r, byte g, byte b)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < Size; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < Size; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); }
            }
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, Size); WriteInt(header, Size);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var typed = new byte[4 + body.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            body.CopyTo(typed, 4);
            WriteInt(s, body.Length);
            s.Write(typed);
            WriteInt(s, (int)Crc(typed));
        }

        static uint Crc(byte[] bytes)
        {
            uint c = 0xFFFFFFFF;
            foreach (var x in bytes)
            {
                c ^= x;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }
}
