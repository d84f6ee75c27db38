/*
 * Static helpers covering several areas: binary serialization to and from files, the per-user
 * settings folder, a hand-written JPEG EXIF parser, date-format strings, colors, password-based
 * string encryption, hashing and an online version check. ReadMinExif and GetExifThumbnail both
 * read only the head of the file into memory, find the APP1 segment and walk the TIFF IFD entries
 * with ReadInt in the file's byte order. They then optionally decode the embedded thumbnail and
 * crop it to the photo's aspect ratio. GetSettingPath builds its folder from the company and
 * product attributes, and CheckLatestVersion compares against GetVersionString.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Phistory;
using System.Net;

namespace Phistory
{
    class Util
    {
        // ランダムジェネレータ
        public static Random RandomGenerator = new Random();

        // 権利判定
        public static AuthorityProvider AuthorityProvider = new AuthorityProvider();

        /// <summary>
        /// バイナリファイルからオブジェクトを復元します。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static object LoadFromBinaryFile(string path)
        {
            // An empty file returns null without deserializing; FileDataStore only calls this
            // after checking both of its files are non-empty, and casts the result to Hashtable.
            if (new FileInfo(path).Length == 0)
            {
                return null;
            }

            object obj;
            // The stream is read-only and closed by the using block before the object is returned,
            // so the file is not held open afterwards.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                obj = formatter.Deserialize(fs);
            }
            return obj;
        }

        /// <summary>
        /// オブジェクトをバイナリファイルに保存します。
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="path"></param>
        public static void SaveToBinaryFile(object obj, string path)
        {
            // FileMode.Create replaces whatever the file held with the new serialization, creating
            // the file if needed.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Locks the object being written, so code that locks the same instance cannot
                // change it while it is serialized.
                lock (obj)
                {
                    formatter.Serialize(fs, obj);
                }
            }
        }

        /// <summary>
        /// 設定ファイルを保存するディレクトリのパスを返します。
        /// </summary>
        /// <returns></returns>
        public static string GetSettingPath()
        {
            // Starts empty so that with no entry assembly, as when hosted from unmanaged code, the
            // method returns an empty string instead of a path.
            string path = string.Empty;
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                // The result is LocalApplicationData\Company\Product, taken from the assembly
                // attributes. The folder is not created here; Window1.OnClosed creates it if
                // missing.
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    Path.Combine(GetAssemblyCompanyName(), GetAssemblyProductName()));
            }
            return path;
        }

        /// <summary>
        /// Read minimal EXIF data (date, size, orientation and thumbnail)
        /// </summary>
        /// <param name="path"></param>
        public static MinExifData ReadMinExif(String path)
        {
            // Exif情報のみ取得できる程度の長さのバイト配列
            byte[] bytes;
            long maxLength;

            // ファイルからバイト配列を生成する
            FileInfo fi = new FileInfo(path);
            // 画像の全サイズ
            long fileLengthAll = fi.Length;

            // At most the first 100000 bytes are read, and every offset below indexes into this
            // buffer, so tags or a thumbnail lying beyond that point cannot be reached. A
            // 40000-byte file is read whole.
            if (fileLengthAll < 100000)
            {
                maxLength = fileLengthAll;
            }
            else
            {
                maxLength = 100000;
            }

            // Exif情報のみ取得できる程度の長さのバイト配列
            bytes = new byte[maxLength];

            // バイト配列に、ファイル先頭から長さlengthのEXIF情報のバイトデータを格納。
            using(BinaryReader br = new BinaryReader(fi.OpenRead()))
            {
                // The count returned by Read is not used; the rest of the method works over the
                // whole buffer.
                br.Read(bytes, 0, (int)maxLength);
            }

            // EXIF情報のみのバイト配列に対して、処理開始位置を取得
            int exifStartPosition = 2;
            // Walks the JPEG segments from just after the 2-byte start marker. Each step reads the
            // big-endian marker word and, unless it is 0xFFE1 (APP1, which carries EXIF), skips
            // the marker plus the segment length, which counts its own two length bytes. Example:
            // a segment at 2 with length 16 moves the position to 2 + 16 + 2 = 20.
            while ((ReadInt(bytes, exifStartPosition, 2, false)) != 65505)
            {
                exifStartPosition += ReadInt(bytes, exifStartPosition + 2, 2, false) + 2;
            }

            // バイトオーダーが Big-Endian か Little-Endianかで処理を分岐する。
            bool isLittleEndian = false;
            // From exifStartPosition, APP1 holds marker (2 bytes), length (2), the 6-byte EXIF
            // identifier, then the TIFF header at +10. The header's first byte is 0x49 ('II') for
            // little-endian; anything else is read as big-endian.
            if (bytes[exifStartPosition + 10] == 73)
            {// 0x49
                isLittleEndian = true;
            }

            // TIFFヘッダの先頭の次の8bit は常に固定値0x2Aであり、続く32ビットはIFDのオフセットを表す
            int tiffHeaderOffset = ReadInt(bytes, exifStartPosition + 14, 4, isLittleEndian) + exifStartPosition + 10;

            // EXIF情報の件数（エントリー数）取得
            int ifdEntries = ReadInt(bytes, tiffHeaderOffset, 2, isLittleEndian);

            MinExifData minExifData = new MinExifData();

            // Exif SubIFD offset
            int exifIfdOffset = 0;

            // IFD内の各EXIF情報格納部から、Orientation、EXIF Offsetを取得する。
            for (int i = 0; i < ifdEntries; i++)
            {
                // After the 2-byte count, each IFD entry is 12 bytes: tag (2), format (2),
                // component count (4), then the value or an offset (4). Entry i therefore starts
                // at tiffHeaderOffset + 2 + 12 * i, so entry 3 begins 38 bytes past the IFD start.
                int tagNum = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * i, 2, isLittleEndian);
                if (tagNum == 34665)// 0x8769
                {
                    int dataFormatNum = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * i + 2, 2, isLittleEndian);
                    // The value width comes from the format code. For a short (format 3) it is 2,
                    // so ReadInt takes just the leading two of the four value bytes.
                    int componentBytes = dataFormat2ComponentBytes(dataFormatNum);
                    // The pointer is relative to the TIFF header; adding exifStartPosition + 10
                    // rebases it onto the buffer. Because of that addition, exifIfdOffset stays 0
                    // only when the tag is absent.
                    exifIfdOffset = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * i + 8, componentBytes, isLittleEndian) + exifStartPosition + 10;
                }
                else if (tagNum == 274)// 0x112
                {
                    int dataFormatNum = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * i + 2, 2, isLittleEndian);
                    int componentBytes = dataFormat2ComponentBytes(dataFormatNum);
                    // The setter turns the value into Angle. The loop continues because the EXIF
                    // pointer may come later in the same IFD.
                    minExifData.Orientation = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * i + 8, componentBytes, isLittleEndian);
                }
            }

            // Exif Offset取得できなかったら(値が0の場合)、nullを返し、処理を終了する。
            if (exifIfdOffset == 0)
            {
                // Without the EXIF sub-IFD there is no capture date, so the caller gets null and
                // the orientation read above is discarded.
                return null;
            }

            int exifEntries = ReadInt(bytes, exifIfdOffset, 2, isLittleEndian);
            for (int i = 0; i < exifEntries; i++)
            {
                // Same 12-byte entry layout, now relative to the EXIF sub-IFD; date and sizes may
                // arrive in any order.
                int tagNum = ReadInt(bytes, exifIfdOffset + 2 + 12 * i, 2, isLittleEndian);
                if (tagNum == 36867)// 0x9003
                {
                    // DateTimeOriginal is stored as an offset to its ASCII text, rebased onto the
                    // buffer like the other offsets.
                    int dateTimeOriginalOffset = ReadInt(bytes, exifIfdOffset + 2 + 12 * i + 8, 4, isLittleEndian) + exifStartPosition + 10;
                    if (dateTimeOriginalOffset == 0)
                    {
                        return null;
                    }
                    StringBuilder sb = new StringBuilder();
                    // Copies 20 bytes, one char per byte. That covers the 19-character 'YYYY:MM:DD
                    // HH:MM:SS' value plus its terminating byte, so the string's last char is
                    // whatever the 20th byte holds, normally NUL.
                    for (int j = 0; j < 20; j++)
                    {
                        sb.Append((Char)bytes[dateTimeOriginalOffset + j]);
                    }
                    minExifData.DateTime = sb.ToString();
                }
                else if (tagNum == 40962)// 0xA002
                {
                    int dataFormatNum = ReadInt(bytes, exifIfdOffset + 2 + 12 * i + 2, 2, isLittleEndian);
                    int componentBytes = dataFormat2ComponentBytes(dataFormatNum);
                    // Reading with the format-derived width handles dimensions stored either as
                    // short or as long.
                    minExifData.ImageWidth = ReadInt(bytes, exifIfdOffset + 2 + 12 * i + 8, componentBytes, isLittleEndian);
                }
                else if (tagNum == 40963)// 0xA003
                {
                    int dataFormatNum = ReadInt(bytes, exifIfdOffset + 2 + 12 * i + 2, 2, isLittleEndian);
                    int componentBytes = dataFormat2ComponentBytes(dataFormatNum);
                    minExifData.ImageHeight = ReadInt(bytes, exifIfdOffset + 2 + 12 * i + 8, componentBytes, isLittleEndian);
                }

                // Stops scanning as soon as date, width and height are all non-zero.
                if (minExifData.IsBasicInfoFilled())
                {
                    break;
                }
            }

            if (!minExifData.IsBasicInfoFilled())
            {
                // With a date but a missing dimension, the size is taken from the JPEG frame
                // header; without a date the file is rejected with null.
                if (minExifData.DateTime != null)
                {
                    // SOF0 Start of Frame0
                    int sof0Offset = exifStartPosition + ReadInt(bytes, exifStartPosition + 2, 2, false) + 2;
                    // Starts just past the APP1 segment (its start plus length plus 2) and skips
                    // segments as in the APP1 search until the 0xFFC0 marker. SOF0 holds marker
                    // (2), length (2) and precision (1), then height at +5 and width at +7 as
                    // big-endian 16-bit values.
                    while (ReadInt(bytes, sof0Offset, 2, false) != 65472)
                    {
                        sof0Offset += ReadInt(bytes, sof0Offset + 2, 2, false) + 2;
                    }
                    minExifData.ImageHeight = ReadInt(bytes, sof0Offset + 5, 2, false);
                    minExifData.ImageWidth = ReadInt(bytes, sof0Offset + 7, 2, false);
                }
                else
                {
                    return null;
                }
            }

            // The embedded thumbnail is decoded only when the instantThumbRegistration setting is
            // on; otherwise the result has no ThumbnailBitmap.
            if (Phistory.Properties.Settings.Default.instantThumbRegistration)
            {
                // タイルモードではサムネイルも付与する
                // 次のIFD(サムネイルの情報)
                int thumbIfdOffset = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * ifdEntries, 4, isLittleEndian) + exifStartPosition + 10;
                // The next-IFD pointer after IFD0's last entry is 0 when there is no thumbnail
                // IFD. Once rebased that equals exifStartPosition + 10, so the data is returned
                // without a thumbnail.
                if (thumbIfdOffset == exifStartPosition + 10)
                {
                    return minExifData;
                }
                byte[] thumbBytes = null;
                // JPEGの場合、画像サイズがここに入る。TIFFの場合、画像サイズは32bitで入る
                int width = 0;
                // JPEGの場合、画像サイズがここに入る
                int height = 0;
                // EXIF内に入っているサムネのイメージ開始位置
                int imageStart = 0;
                // EXIF内に入っているサムネイルの大きさ
                int thumbDataLength = 0;
                // Thumbnail IFD entries use the same layout. Width and height are read as 16-bit
                // values; the data start and length are read as 32-bit.
                int thum_count = ReadInt(bytes, thumbIfdOffset, 2, isLittleEndian);
                for (int j = 0; j < thum_count; j++)
                {
                    int thum_tagNum = ReadInt(bytes, thumbIfdOffset + 2 + 12 * j, 2, isLittleEndian);
                    if (thum_tagNum == 256)// 0x100
                    {
                        width = ReadInt(bytes, thumbIfdOffset + 2 + 12 * j + 8, 2, isLittleEndian);
                    }
                    else if (thum_tagNum == 257)// 0x101
                    {
                        height = ReadInt(bytes, thumbIfdOffset + 2 + 12 * j + 8, 2, isLittleEndian);
                    }
                    else if (thum_tagNum == 513)// 0x201
                    {
                        // The data start is TIFF-relative and rebased onto the buffer; the byte
                        // length is used as stored.
                        imageStart = ReadInt(bytes, thumbIfdOffset + 2 + 12 * j + 8, 4, isLittleEndian) + exifStartPosition + 10;
                    }
                    else if (thum_tagNum == 514)// 0x202
                    {
                        thumbDataLength = ReadInt(bytes, thumbIfdOffset + 2 + 12 * j + 8, 4, isLittleEndian);
                    }

                    // Once both tag dimensions are known, a thumbnail whose longer edge is below
                    // THUMB_SIZE_S.Value is skipped. For example, with 160x120 and a size of 200,
                    // 200 > 160 returns the data without a thumbnail.
                    if ((width != 0) && (height != 0))
                    {
                        if (width > height)
                        {
                            if (ThumbnailSize.THUMB_SIZE_S.Value > width)
                            {
                                return minExifData;
                            }
                        }
                        else
                        {
                            if (ThumbnailSize.THUMB_SIZE_S.Value > height)
                            {
                                return minExifData;
                            }
                        }
                    }

                    // サムネイルの範囲が読み込んだバイト配列に収まらない場合はサムネイルを付与しない
                    if ((imageStart < 0) || (thumbDataLength < 0) || ((long)imageStart + thumbDataLength > bytes.Length))
                    {
                        // This check runs on every entry, even before start and length are seen.
                        // With both still 0 the range passes and an empty array is copied; a later
                        // entry replaces it.
                        return minExifData;
                    }

                    // thumbBytes is rebuilt on each pass, so the copy kept is the one made on the
                    // last entry, after every tag has been read.
                    thumbBytes = new byte[thumbDataLength];
                    for (int k = 0; k < thumbDataLength; k++)
                    {
                        thumbBytes[k] = bytes[imageStart + k];
                    }
                }

                // サムネイルのデータがない場合はサムネイルを付与しない
                if ((thumbBytes == null) || (thumbBytes.Length == 0))
                {
                    // thumbBytes stays null when the IFD lists no entries, and is empty when the
                    // length tag is missing or 0.
                    return minExifData;
                }

                // GDI+ decodes the copied JPEG bytes from an in-memory stream over thumbBytes.
                Bitmap thumbBitmap = new Bitmap(new System.IO.MemoryStream(thumbBytes));

                // The size check is repeated on the decoded image, since the IFD may lack width
                // and height tags. A rejected bitmap is disposed before returning.
                if (thumbBitmap.Width > thumbBitmap.Height)
                {
                    if (ThumbnailSize.THUMB_SIZE_S.Value > thumbBitmap.Width)
                    {
                        thumbBitmap.Dispose();
                        return minExifData;
                    }
                }
                else
                {
                    if (ThumbnailSize.THUMB_SIZE_S.Value > thumbBitmap.Height)
                    {
                        thumbBitmap.Dispose();
                        return minExifData;
                    }
                }

                // 撮影画像とサムネの比が一致しない場合はトリミングする
                if (Math.Abs(((float)thumbBitmap.Width / (float)thumbBitmap.Height) -
                            ((float)minExifData.ImageWidth / (float)minExifData.ImageHeight)) > 0.02)
                {
                    // Trim対象サムネ画像の横幅 ＞ 高さ(トリミング前が正方形ではない) かつ
                    // 撮影画像の 高さ＞横幅(撮影画像が縦長) or
                    // 撮影画像の 横幅＞高さ(撮影画像が横長) かつ (サムネの横幅/サムネの高さ)＞(撮影画像の横幅/撮影画像の高さ)
                    // Trim対象サムネ画像の 高さ＞横幅(トリミング前が正方形ではない) かつ
                    // 撮影画像の 高さ＞横幅(撮影画像が縦長) かつ (サムネの横幅/サムネの高さ)＞(撮影画像の横幅/撮影画像の高さ)
                    Rectangle rect;
                    // Ratios differing by more than 0.02 are cropped. This branch keeps the full
                    // height, narrows the width to imageWidth * thumbHeight / imageHeight and
                    // centers it. Example: a 160x90 thumbnail for a 4000x3000 photo gives width
                    // 4000 * 90 / 3000 = 120, so the rectangle is (20, 0, 120, 90).
                    if(((thumbBitmap.Width > thumbBitmap.Height)
                        && ((minExifData.ImageHeight > minExifData.ImageWidth)
                           || ((minExifData.ImageWidth > minExifData.ImageHeight)
                              && (((float)thumbBitmap.Width / (float)thumbBitmap.Height) > ((float)minExifData.ImageWidth / (float)minExifData.ImageHeight)))))
                        || ((thumbBitmap.Height > thumbBitmap.Width)
                           && (minExifData.ImageHeight > minExifData.ImageWidth)
                           && (((float)thumbBitmap.Width / (float)thumbBitmap.Height) > ((float)minExifData.ImageWidth / (float)minExifData.ImageHeight))))
                    {
                        int newWidth = (int)((float)minExifData.ImageWidth * (float)thumbBitmap.Height / minExifData.ImageHeight);
                        int newHeight = thumbBitmap.Height;
                        rect = new Rectangle((thumbBitmap.Width - newWidth) / 2, 0, newWidth, newHeight);
                    }
                    else
                    {
                        // Otherwise the full width is kept and the height becomes imageHeight *
                        // thumbWidth / imageWidth, centered. Example: a 160x120 thumbnail for a
                        // 3000x2000 photo gives height 106 (truncated from 106.67) at y = (120 -
                        // 106) / 2 = 7.
                        int newWidth = thumbBitmap.Width;
                        int newHeight = (int)((float)minExifData.ImageHeight * (float)thumbBitmap.Width / minExifData.ImageWidth);
                        rect = new Rectangle(0, (thumbBitmap.Height - newHeight) / 2, newWidth, newHeight);
                    }

                    // Clone copies the rectangle into a new bitmap, which is why the uncropped one
                    // can be disposed right after.
                    Bitmap trimed = thumbBitmap.Clone(rect, thumbBitmap.PixelFormat);
                    thumbBitmap.Dispose();
                    thumbBitmap = trimed;
                }

                minExifData.ThumbnailBitmap = thumbBitmap;
            }
            return minExifData;
        }

        /// <summary>
        /// EXIFのデータ形式番号から、1要素あたりのバイト数を返します。
        /// </summary>
        /// <param name="dataFormatNum"></param>
        /// <returns></returns>
        private static int dataFormat2ComponentBytes(int dataFormatNum)
        {
            int componentBytes;
            // Byte size per component for the TIFF field types 1 to 12: byte, ascii, short, long,
            // rational, then their signed forms, and float and double. Any other code gives 0,
            // which makes ReadInt read nothing and return 0.
            switch (dataFormatNum)
            {
                case 1:
                    componentBytes = 1;
                    break;
                case 2:
                    componentBytes = 1;
                    break;
                case 3:
                    componentBytes = 2;
                    break;
                case 4:
                    componentBytes = 4;
                    break;
                case 5:
                    componentBytes = 8;
                    break;
                case 6:
                    componentBytes = 1;
                    break;
                case 7:
                    componentBytes = 1;
                    break;
                case 8:
                    componentBytes = 2;
                    break;
                case 9:
                    componentBytes = 4;
                    break;
                case 10:
                    componentBytes = 8;
                    break;
                case 11:
                    componentBytes = 4;
                    break;
                case 12:
                    componentBytes = 8;
                    break;
                default:
                    componentBytes = 0;
                    break;
            }
            return componentBytes;
        }

        /// <summary>
        /// Read EXIF thumbnail and return it as Bitmap
        /// </summary>
        public static Bitmap GetExifThumbnail(String jpegPath, int originalWidth, int originalHeight, int longerEdge)
        {
            byte[] thumbBytes = null;

            // ファイルからバイト配列を生成する
            FileInfo fi = new FileInfo(jpegPath);
            // 画像の全サイズ
            long fileLengthAll = fi.Length;
            long maxLength;
            // With instantThumbRegistration on, up to 100000 bytes are read as in ReadMinExif.
            // Otherwise only the first 3000 are read, so the thumbnail must lie wholly within them
            // to be returned.
            if (Phistory.Properties.Settings.Default.instantThumbRegistration)
            {
                if (fileLengthAll < 100000)
                {
                    maxLength = fileLengthAll;
                }
                else
                {
                    maxLength = 100000;
                }
            }
            else
            {
                // サムネイルが存在しない場合の探索を考慮し、多めに3KB程度は読まれるようにしておく。
                if (fileLengthAll < 3000)
                {
                    maxLength = fileLengthAll;
                }
                else
                {
                    maxLength = 3000;
                }
            }

            // Exif情報のみ取得できる程度の長さのバイト配列
            byte[] bytes = new byte[maxLength];

            // バイト配列に、ファイル先頭から長さlengthのEXIF情報のバイトデータを格納。
            using(BinaryReader br = new BinaryReader(fi.OpenRead()))
            {
                br.Read(bytes, 0, (int)maxLength);
            }

            // EXIF情報のみのバイト配列に対して、処理開始位置を取得
            int exifStartPosition = 2;
            // Same APP1 search, byte-order test and TIFF header parsing as ReadMinExif, with the
            // same offset layout.
            while ((ReadInt(bytes, exifStartPosition, 2, false)) != 65505)
            {
                exifStartPosition += ReadInt(bytes, exifStartPosition + 2, 2, false) + 2;
            }

            // バイトオーダーが Big-Endian か Little-Endianかで処理を分岐する。
            bool isLittleEndian = false;
            if (bytes[exifStartPosition + 10] == 73)
            {// 0x49
                isLittleEndian = true;
            }

            // TIFFヘッダの先頭の次の8bit は常に固定値0x2Aであり、続く32ビットはIFDのオフセットを表す
            int tiffHeaderOffset = ReadInt(bytes, exifStartPosition + 14, 4, isLittleEndian) + exifStartPosition + 10;

            // EXIF情報の件数（エントリー数）取得
            int ifdEntries = ReadInt(bytes, tiffHeaderOffset, 2, isLittleEndian);

            // 次のIFD(サムネイルの情報) offset 取得。TIFFヘッダにオフセット数＋2（エントリー件数は2byteのため）
            int subTiffHeaderOffset = ReadInt(bytes, tiffHeaderOffset + 2 + 12 * ifdEntries, 4, isLittleEndian) + exifStartPosition + 10;
            // A zero next-IFD pointer, rebased here to exifStartPosition + 10, means there is no
            // thumbnail IFD.
            if (subTiffHeaderOffset == exifStartPosition + 10)
            {
                return null;
            }
            // JPEGの場合、画像サイズがここに入る。TIFFの場合、画像サイズは32bitで入る
            int width = 0;
            // JPEGの場合、画像サイズがここに入る
            int height = 0;
            // EXIF内に入っているサムネのイメージ開始位置
            int imageStart = 0;
            // EXIF内に入っているサムネイルの大きさ
            int thumbDataLength = 0;

            int thum_count = ReadInt(bytes, subTiffHeaderOffset, 2, isLittleEndian);
            for (int j = 0; j < thum_count; j++)
            {
                int thum_tagNum = ReadInt(bytes, subTiffHeaderOffset + 2 + 12 * j, 2, isLittleEndian);
                if (thum_tagNum == 256)// 0x100
                {
                    width = ReadInt(bytes, subTiffHeaderOffset + 2 + 12 * j + 8, 2, isLittleEndian);
                }
                else if (thum_tagNum == 257)// 0x101
                {
                    height = ReadInt(bytes, subTiffHeaderOffset + 2 + 12 * j + 8, 2, isLittleEndian);
                }
                else if (thum_tagNum == 513)// 0x201
                {
                    imageStart = ReadInt(bytes, subTiffHeaderOffset + 2 + 12 * j + 8, 4, isLittleEndian) + exifStartPosition + 10;
                }
                else if (thum_tagNum == 514)// 0x202
                {
                    thumbDataLength = ReadInt(bytes, subTiffHeaderOffset + 2 + 12 * j + 8, 4, isLittleEndian);
                }

                // The cutoff here is the caller's longerEdge instead of THUMB_SIZE_S; a thumbnail
                // smaller than it returns null.
                if ((width != 0) && (height != 0))
                {
                    if (width > height)
                    {
                        if (longerEdge > width)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        if (longerEdge > height)
                        {
                            return null;
                        }
                    }
                }

                // サムネイルの範囲が読み込んだバイト配列に収まらない場合は取得しない
                if ((imageStart < 0) || (thumbDataLength < 0) || ((long)imageStart + thumbDataLength > bytes.Length))
                {
                    // A thumbnail range that overruns the buffer or has a negative start or length
                    // gives null, where ReadMinExif would return its data without a thumbnail.
                    return null;
                }

                thumbBytes = new byte[thumbDataLength];
                for (int k = 0; k < thumbDataLength; k++)
                {
                    thumbBytes[k] = bytes[imageStart + k];
                }
            }

            // Decodes the copy made on the last loop pass.
            Bitmap thumbBitmap = new Bitmap(new System.IO.MemoryStream(thumbBytes));

            if (thumbBitmap.Width > thumbBitmap.Height)
            {
                if (longerEdge > thumbBitmap.Width)
                {
                    thumbBitmap.Dispose();
                    return null;
                }
            }
            else
            {
                if (longerEdge > thumbBitmap.Height)
                {
                    thumbBitmap.Dispose();
                    return null;
                }
            }

            // 撮影画像とサムネの比が一致しない場合はトリミングする
            if (Math.Abs(((float)thumbBitmap.Width / (float)thumbBitmap.Height) -
                        ((float)originalWidth / (float)originalHeight)) > 0.02)
            {
                // Trim対象サムネ画像の横幅 ＞ 高さ(トリミング前が正方形ではない) かつ
                // 撮影画像の 高さ＞横幅(撮影画像が縦長) or
                // 撮影画像の 横幅＞高さ(撮影画像が横長) かつ (サムネの横幅/サムネの高さ)＞(撮影画像の横幅/撮影画像の高さ)
                // Trim対象サムネ画像の 高さ＞横幅(トリミング前が正方形ではない) かつ
                // 撮影画像の 高さ＞横幅(撮影画像が縦長) かつ (サムネの横幅/サムネの高さ)＞(撮影画像の横幅/撮影画像の高さ)
                Rectangle rect;
                // Same crop rule and arithmetic as in ReadMinExif, using the caller's
                // originalWidth and originalHeight as the photo's aspect ratio.
                if(((thumbBitmap.Width > thumbBitmap.Height)
                    && ((originalHeight > originalWidth)
                       || ((originalWidth > originalHeight)
                          && (((float)thumbBitmap.Width / (float)thumbBitmap.Height) > ((float)originalWidth / (float)originalHeight)))))
                    || ((thumbBitmap.Height > thumbBitmap.Width)
                       && (originalHeight > originalWidth)
                       && (((float)thumbBitmap.Width / (float)thumbBitmap.Height) > ((float)originalWidth / (float)originalHeight))))
                {
                    int newWidth = (int)((float)originalWidth * (float)thumbBitmap.Height / originalHeight);
                    int newHeight = thumbBitmap.Height;
                    rect = new Rectangle((thumbBitmap.Width - newWidth) / 2, 0, newWidth, newHeight);
                }
                else
                {
                    int newWidth = thumbBitmap.Width;
                    int newHeight = (int)((float)originalHeight * (float)thumbBitmap.Width / originalWidth);
                    rect = new Rectangle(0, (thumbBitmap.Height - newHeight) / 2, newWidth, newHeight);
                }

                Bitmap trimed = thumbBitmap.Clone(rect, thumbBitmap.PixelFormat);
                thumbBitmap.Dispose();
                thumbBitmap = trimed;
            }

            // The caller gets either the decoded bitmap or its cropped clone; any intermediate
            // bitmap has already been disposed.
            return thumbBitmap;
        }

        /// <summary>
        /// Stream形式の日付(月日)の書式文字列を返します。
        /// </summary>
        /// <returns></returns>
        public static string GetMonthDateString()
        {
            // Only the exact string "dd-MM-yyyy" gives day-first; every other dateFormat value
            // gives "MM-dd".
            if (Phistory.Properties.Settings.Default.dateFormat == "dd-MM-yyyy")
            {
                return "dd-MM";
            }
            else
            {
                return "MM-dd";
            }
        }

        /// <summary>
        /// Stream形式の日付(年月)の書式文字列を返します。
        /// </summary>
        /// <returns></returns>
        public static string GetYearMonthString()
        {
            // Only the exact "yyyy-MM-dd" gives year-first; "dd-MM-yyyy", "MM-dd-yyyy" or anything
            // else gives "MM-yyyy".
            if (Phistory.Properties.Settings.Default.dateFormat == "yyyy-MM-dd")
            {
                return "yyyy-MM";
            }
            else
            {
                return "MM-yyyy";
            }
        }

        /// <summary>
        /// Stream形式の日付(年月日)の書式文字列を返します。
        /// </summary>
        /// <returns></returns>
        public static string GetYearMonthDateString()
        {
            return Phistory.Properties.Settings.Default.dateFormat;
        }

        /// <summary>
        /// Read Int from byte array specifing Endian
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="isLittleEndian"></param>
        /// <returns></returns>
        private static int ReadInt(byte[] bytes, int offset, int count, bool isLittleEndian)
        {
            // Builds the value from count bytes, each shifted in as the next lower byte.
            // Little-endian walks from the last byte back so that it ends up most significant.
            // Example: bytes 0x34 0x12 give 0x1234 little-endian and 0x3412 big-endian. With count
            // 4 and a top byte of 0x80 or more the int is negative, and the callers' < 0 checks
            // test for that.
            int value = 0;
            if (isLittleEndian)
            {
                for (int i = offset + count - 1; i >= offset; i--)
                {
                    value = (value << 8) + bytes[i];
                }
            }
            else
            {
                for (int i = offset; i < offset + count; i++)
                {
                    value = (value << 8) + bytes[i];
                }
            }
            return value;
        }

        /// <summary>
        /// 設定された前景色を返します。
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.Color GetForegroundColor()
        {
            // The setting packs a color as 0xRRGGBB. Each byte cast keeps only the low 8 bits of
            // its shift, so 0x336699 gives R 0x33, G 0x66 and B 0x99, and bits above 24 are
            // ignored.
            int colorInt = Phistory.Properties.Settings.Default.foreground;
            return System.Windows.Media.Color.FromRgb((byte)(colorInt >> 16), (byte)(colorInt >> 8), (byte)colorInt);
        }

        /// <summary>
        /// 設定された背景色を返します。
        /// </summary>
        /// <returns></returns>
        public static System.Windows.Media.Color GetBackgroundColor()
        {
            int colorInt = Phistory.Properties.Settings.Default.background;
            return System.Windows.Media.Color.FromRgb((byte)(colorInt >> 16), (byte)(colorInt >> 8), (byte)colorInt);
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="sourceString">暗号化する文字列</param>
        /// <param name="password">暗号化に使うパスワード</param>
        /// <returns>暗号化された文字列</returns>
        public static string EncryptString(string sourceString, string password)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();

            //パスワードから共有キーと初期化ベクタを作成
            byte[] key, iv;
            // Key and IV are both derived from the password with a fixed salt, so a given password
            // and text always produce the same ciphertext. DecryptString depends on deriving the
            // identical pair. With RijndaelManaged's default sizes this requests 32 key bytes and
            // 16 IV bytes.
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            //文字列をバイト型配列に変換する
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            //バイト型配列を暗号化する
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //閉じる
            encryptor.Dispose();

            //バイト型配列を文字列に変換して返す
            return Convert.ToBase64String(encBytes);
        }

        /// <summary>
        /// 暗号化された文字列を復号化する
        /// </summary>
        /// <param name="sourceString">暗号化された文字列</param>
        /// <param name="password">暗号化に使ったパスワード</param>
        /// <returns>復号化された文字列</returns>
        public static string DecryptString(string sourceString, string password)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();

            //パスワードから共有キーと初期化ベクタを作成
            byte[] key, iv;
            // Must derive exactly what EncryptString derived. Input that is not Base64 throws in
            // FromBase64String, and a wrong password usually makes TransformFinalBlock throw on
            // the padding.
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            //byte型配列に変換
            byte[] strBytes = System.Convert.FromBase64String(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            //byte型配列を復号化する
            byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //閉じる
            decryptor.Dispose();

            //byte型配列を文字列に変換して返す
            return System.Text.Encoding.UTF8.GetString(decBytes);
        }


        /// <summary>
        /// パスワードから共有キーと初期化ベクタを生成する
        /// </summary>
        /// <param name="password">基になるパスワード</param>
        /// <param name="keySize">共有キーのサイズ（ビット）</param>
        /// <param name="key">作成された共有キー</param>
        /// <param name="blockSize">初期化ベクタのサイズ（ビット）</param>
        /// <param name="iv">作成された初期化ベクタ</param>
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            //パスワードから共有キーと初期化ベクタを作成する
            //saltを決める
            byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
            //Rfc2898DeriveBytesオブジェクトを作成する
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
            //反復処理回数を指定する デフォルトで1000回
            deriveBytes.IterationCount = 1000;

            //共有キーと初期化ベクタを生成する
            key = deriveBytes.GetBytes(keySize / 8);
            // The IV bytes come from the same PBKDF2 output stream right after the key bytes, so
            // requesting them in the other order would yield a different key and IV.
            iv = deriveBytes.GetBytes(blockSize / 8);
        }

        /// <summary>
        /// 入力された文字列のハッシュを取得します。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static String GetHashString(String s)
        {
            // 文字列をUTF8でByte型配列に
            byte[] bytes = Encoding.UTF8.GetBytes(s);

            // ハッシュ生成
            MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            // The 16-byte MD5 digest becomes 32 lowercase hex characters: BitConverter emits
            // dash-separated uppercase pairs, which are lowered and then stripped of dashes.
            byte[] bytesHash = provider.ComputeHash(bytes);

            // 文字列型に変換
            return BitConverter.ToString(bytesHash).ToLower().Replace("-", "");
        }

        /// <summary>
        /// Bitmap(Winformの.NETFramework/System.Drawing/Bitmap)と、BitmapImage(WPFの.NETFramework/System.Windows.Media.Imaging/BitmapImage)は
        /// 非常に相性が悪い。
        /// Winformコンポーネントから呼び出す用に、WPFコンポーネントへの参照値を得ることでGCへの回収を遅らせられる。
        /// </summary>
        public static void DoNothing()
        {

        }

        /// <summary>
        /// 最新バージョンをチェック
        /// </summary>
        /// <returns></returns>
        public static string CheckLatestVersion()
        {
            string latestVer = null;

            WebClient web = null;
            try
            {
                web = new WebClient();
                // The User-Agent carries the local version string, as in "Phistory 1.2.3".
                web.Headers.Add("User-Agent", "Phistory " + Util.GetVersionString());
                latestVer = web.DownloadString(Properties.Resources.LatestVersionURL);
            }
            catch (Exception ex)
            {
                // Any network or download failure is written to the console and reported to the
                // caller as no update.
                System.Console.WriteLine("Failed to download latest version." + "\n" + ex.StackTrace);
                return null;
            }
            finally
            {
                if (web != null)
                {
                    web.Dispose();
                }
            }

            if (latestVer == null)
            {
                return null;
            }

            // Compares the first three dot-separated numbers in order. The first larger remote
            // part returns the remote string and the first smaller one returns null. Example:
            // remote 1.3.0 against local 1.2.9 returns at i = 1, while equal versions fall through
            // to null.
            string[] webVers = latestVer.Split('.');
            string[] localVers = GetVersionString().Split('.');
            for (int i = 0; i < 3; i++)
            {
                if (int.Parse(webVers[i]) > int.Parse(localVers[i]))
                {
                    return latestVer;
                }
                else if (int.Parse(webVers[i]) < int.Parse(localVers[i]))
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// アセンブリの会社名を返します。
        /// </summary>
        /// <returns>アセンブリの会社名</returns>
        public static string GetAssemblyCompanyName()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            // Returns null when the assembly carries no AssemblyCompany attribute; GetSettingPath
            // combines this value into its path.
            AssemblyCompanyAttribute company = Attribute.GetCustomAttribute(myAssembly, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;

            if (company != null)
            {
                return company.Company;
            }

            return null;
        }

        /// <summary>
        /// アセンブリのプロダクト名を返します。
        /// </summary>
        /// <returns>アセンブリのプロダクト名</returns>
        public static string GetAssemblyProductName()
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            // Returns null when the assembly carries no AssemblyProduct attribute.
            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(myAssembly, typeof(AssemblyProductAttribute));

            if (product != null)
            {
                return product.Product;
            }

            return null;
        }

        /// <summary>
        /// バージョン番号の文字列表現
        /// </summary>
        /// <returns></returns>
        public static string GetVersionString()
        {
            String version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return version.Substring(0, version.LastIndexOf("."));
        }
    }
}
