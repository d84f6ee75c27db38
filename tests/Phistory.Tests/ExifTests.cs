/*
 * Runs Util.ReadMinExif and Util.GetExifThumbnail on JPEGs that TestJpeg writes into a temp
 * folder. xUnit builds a new class instance for each test, so each test gets its own folder, and
 * Dispose deletes it. The assembly attribute turns off parallel runs for every test class. Tests
 * here and elsewhere in the assembly change shared state: the settings object, the registry value
 * and the setting folder.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Phistory.Tests
{
    public class ExifTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "phistory-exif-" + Guid.NewGuid());

        public ExifTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadsDateSizeAndOrientationInEitherByteOrder(bool littleEndian)
        {
            string path = Path.Combine(dir, "a.jpg");
            // The JPEG frame is 16x12, but the EXIF size tags say 4000x3000, and the asserts
            // expect the EXIF size. Orientation 6 is expected to come back as THUMB_ANGLE_90.
            TestJpeg.Write(path, 16, 12, "2011:05:01 10:00:00", littleEndian, 6, 4000, 3000);

            MinExifData exif = Util.ReadMinExif(path);

            // TestJpeg writes the date as a 20-byte ASCII value: 19 characters plus a NUL. The NUL
            // stays in the string.
            Assert.Equal("2011:05:01 10:00:00\0", exif.DateTime);
            Assert.Equal(4000, exif.ImageWidth);
            Assert.Equal(3000, exif.ImageHeight);
            Assert.Equal(ThumbnailAngle.THUMB_ANGLE_90, exif.Angle);
            // No thumbnail argument means no IFD1 is written, so there is no bitmap.
            Assert.Null(exif.ThumbnailBitmap);
        }

        [Fact]
        public void TakesTheSizeFromTheFrameWhenTheExifHasNone()
        {
            string path = Path.Combine(dir, "a.jpg");
            // Without exifWidth, no 0xA002/0xA003 tags are written, so the size is taken from the
            // 24x10 frame. Without an orientation tag, the angle is 0.
            TestJpeg.Write(path, 24, 10, "2011:05:01 10:00:00");

            MinExifData exif = Util.ReadMinExif(path);

            Assert.Equal(24, exif.ImageWidth);
            Assert.Equal(10, exif.ImageHeight);
            Assert.Equal(ThumbnailAngle.THUMB_ANGLE_0, exif.Angle);
        }

        [Fact]
        public void GivesNullWithoutAnExifDirectory()
        {
            string path = Path.Combine(dir, "a.jpg");
            // A null date leaves IFD0 with only the orientation tag and no Exif IFD pointer. That
            // alone makes the result null.
            TestJpeg.Write(path, 16, 12, null, orientation: 1);

            Assert.Null(Util.ReadMinExif(path));
        }

        [Fact]
        public void TrimsTheEmbeddedThumbnailToThePhotosAspect()
        {
            string path = Path.Combine(dir, "a.jpg");
            // The frame is 40x30 and the EXIF size is 400x300, which is 4:3. The embedded
            // thumbnail is a square 160x160 JPEG.
            TestJpeg.Write(path, 40, 30, "2011:05:01 10:00:00", exifWidth: 400, exifHeight: 300,
                thumbnail: TestJpeg.Encode(160, 160));
            // The settings object is shared by the whole process, so its value is put back in
            // finally. A thumbnail bitmap is expected only with this setting on.
            bool saved = Properties.Settings.Default.instantThumbRegistration;
            Properties.Settings.Default.instantThumbRegistration = true;
            try
            {
                MinExifData exif = Util.ReadMinExif(path);
                // Trimming the square to the photo's 4:3 shape keeps the width of 160 and gives a
                // height of 160 * 300 / 400 = 120.
                Assert.Equal(160, exif.ThumbnailBitmap.Width);
                Assert.Equal(120, exif.ThumbnailBitmap.Height);

                System.Drawing.Bitmap thumbnail = Util.GetExifThumbnail(path, 400, 300, ThumbnailSize.THUMB_SIZE_S.Value);
                Assert.Equal(160, thumbnail.Width);
                Assert.Equal(120, thumbnail.Height);

                // A thumbnail directory without thumbnail data leaves the rest of the EXIF data.
                TestJpeg.Write(path, 40, 30, "2011:05:01 10:00:00", thumbnail: new byte[0]);
                // Here IFD1 has a length tag of 0 and no bytes follow it.
                exif = Util.ReadMinExif(path);
                Assert.Equal("2011:05:01 10:00:00\0", exif.DateTime);
                Assert.Null(exif.ThumbnailBitmap);
            }
            finally
            {
                Properties.Settings.Default.instantThumbRegistration = saved;
            }
        }
    }
}
