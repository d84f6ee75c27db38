/*
 * Builds test JPEGs in two steps. Encode saves a plain one-colour bitmap as JPEG, and Write
 * splices an APP1 Exif segment in right after the two-byte SOI marker. Tiff builds the segment's
 * TIFF body: IFD0, then an optional Exif IFD followed by the date string, then an optional IFD1
 * followed by the thumbnail bytes. It works out every offset before writing anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Phistory.Tests
{
    /// <summary>
    /// Writes small JPEGs whose EXIF APP1 segment is built here, tag by tag.
    /// </summary>
    static class TestJpeg
    {
        /// <summary>
        /// Also used alone, as an embedded thumbnail and as a file with no EXIF data.
        /// </summary>
        public static byte[] Encode(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.SteelBlue);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A JPEG with an APP1 segment right after SOI. dateTime null leaves out the Exif IFD;
        /// exifWidth 0 leaves out the size tags; orientation 0 leaves out that tag.
        /// </summary>
        public static void Write(string path, int width, int height, string dateTime,
            bool littleEndian = true, int orientation = 0, int exifWidth = 0, int exifHeight = 0, byte[] thumbnail = null)
        {
            byte[] tiff = Tiff(littleEndian, dateTime, orientation, exifWidth, exifHeight, thumbnail);
            byte[] jpeg = Encode(width, height);
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                file.Write(jpeg, 0, 2);
                // The APP1 length counts its own 2 bytes, the 6-byte "Exif\0\0" header and the
                // TIFF body, but not the FF E1 marker. It is written big-endian whatever the TIFF
                // byte order, and it must fit in 16 bits.
                int length = 2 + 6 + tiff.Length;
                file.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
                file.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
                file.Write(tiff, 0, tiff.Length);
                // The rest of the encoded JPEG, after its own SOI.
                file.Write(jpeg, 2, jpeg.Length - 2);
            }
        }

        /// <summary>
        /// Each entry is {tag, type, value}, where type 2 is ASCII, 3 is SHORT and 4 is LONG.
        /// 0x0112 is Orientation; 0xA002 and 0xA003 are the pixel width and height.
        /// </summary>
        private static byte[] Tiff(bool le, string dateTime, int orientation, int exifWidth, int exifHeight, byte[] thumbnail)
        {
            var ifd0 = new List<int[]>();
            if (orientation != 0) ifd0.Add(new[] { 0x0112, 3, orientation });
            var exif = new List<int[]>();
            if (exifWidth != 0)
            {
                exif.Add(new[] { 0xA002, 4, exifWidth });
                exif.Add(new[] { 0xA003, 4, exifHeight });
            }

            // An IFD takes a 2-byte entry count, 12 bytes for each entry and a 4-byte next offset.
            // The Exif pointer entry is counted here but added only later. Example: with an
            // orientation and a date, 2 + 24 + 4 = 30, so the Exif IFD starts at 8 + 30 = 38.
            int ifd0Size = 2 + 12 * (ifd0.Count + (dateTime != null ? 1 : 0)) + 4;
            // Offsets count from the start of the TIFF header, which takes 8 bytes.
            int exifOffset = 8 + ifd0Size;
            // The Exif IFD always holds the 0x9003 date tag, plus the size tags when they are
            // given.
            int exifSize = 2 + 12 * (exif.Count + 1) + 4;
            int dateOffset = exifOffset + exifSize;
            // The date takes 20 bytes, 19 characters plus a NUL, so the date string must be 19
            // characters long for this count to hold.
            int ifd1Offset = dateOffset + 20;
            // IFD1 has two entries, so it takes 2 + 24 + 4 = 30 bytes before the thumbnail data.
            int thumbOffset = ifd1Offset + 2 + 12 * 2 + 4;
            // Tag 0x8769 points to the Exif IFD.
            if (dateTime != null) ifd0.Add(new[] { 0x8769, 4, exifOffset });
            exif.Insert(0, new[] { 0x9003, 2, dateOffset });

            var output = new List<byte>();
            // Writes the low count bytes of value. Little-endian starts from the least significant
            // byte, big-endian from the most significant.
            Action<int, int> put = (value, count) =>
            {
                for (int i = 0; i < count; i++)
                    output.Add((byte)(value >> 8 * (le ? i : count - 1 - i)));
            };
            Action<List<int[]>, int> ifd = (entries, next) =>
            {
                put(entries.Count, 2);
                foreach (int[] e in entries)
                {
                    put(e[0], 2);
                    put(e[1], 2);
                    put(e[1] == 2 ? 20 : 1, 4);
                    // A SHORT value sits at the start of the 4-byte field and is padded with two
                    // zero bytes, in either byte order.
                    if (e[1] == 3) { put(e[2], 2); put(0, 2); } else put(e[2], 4);
                }
                put(next, 4);
            };

            // The header is the byte-order mark "II" or "MM", then 42, then offset 8 for IFD0.
            output.AddRange(Encoding.ASCII.GetBytes(le ? "II" : "MM"));
            put(42, 2);
            put(8, 4);
            // IFD0's next offset links to IFD1 only when a thumbnail is given.
            ifd(ifd0, thumbnail != null ? ifd1Offset : 0);
            if (dateTime != null)
            {
                ifd(exif, 0);
                output.AddRange(Encoding.ASCII.GetBytes(dateTime + "\0"));
            }
            if (thumbnail != null)
            {
                // 0x0201 gives the thumbnail's offset and 0x0202 its length. A length of 0 gives
                // the directory with no data after it.
                ifd(new List<int[]> { new[] { 0x0201, 4, thumbOffset }, new[] { 0x0202, 4, thumbnail.Length } }, 0);
                output.AddRange(thumbnail);
            }
            return output.ToArray();
        }
    }
}
