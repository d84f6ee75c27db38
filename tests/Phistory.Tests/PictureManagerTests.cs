using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Phistory.Tests
{
    public class PictureManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "phistory-index-" + Guid.NewGuid());
        private readonly PictureManager manager = new PictureManager(null);
        /// <summary>
        /// Holds every SynchronizeStatusNotified argument in the order it was raised.
        /// </summary>
        private readonly List<SynchronizeStatusEventArgs> statuses = new List<SynchronizeStatusEventArgs>();
        private int completed;
        private int starChanges;
        private int angleChanges;

        public PictureManagerTests()
        {
            Directory.CreateDirectory(dir);
            // Subscribed as TimeScaleCanvas and PictureCanvas do: the manager raises without null checks.
            manager.SynchronizeStatusNotified += (sender, e) => statuses.Add(e);
            manager.SynchronizeCompleted += (sender, e) => completed++;
            manager.StarChanged += (sender, e) => starChanges++;
            manager.AngleChanged += (sender, e) => angleChanges++;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Parses the EXIF date format with the invariant culture. The asserts show that the result
        /// equals the Picture.Time the manager gives that photo.
        /// </summary>
        private static long Ticks(string exifDate)
        {
            return DateTime.ParseExact(exifDate, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture).Ticks;
        }

        /// <summary>
        /// Writes a 16x12 photo carrying the given EXIF date and creates any subfolder it needs.
        /// </summary>
        private string Photo(string relativePath, string exifDate)
        {
            string path = Path.Combine(dir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            TestJpeg.Write(path, 16, 12, exifDate);
            return path;
        }

        /// <summary>
        /// The first run in each test calls manager.Synchronize directly. This wrapper is for later
        /// runs that must see the changes made since.
        /// </summary>
        private void Synchronize()
        {
            // The folder's write time tells the watcher that its files changed.
            System.Threading.Thread.Sleep(1100);
            manager.Synchronize();
        }

        private List<string> Shown()
        {
            // Keys from 0 to long.MaxValue / 10000 cover any tick time, and 100 is more than any
            // test has photos. Paths are sorted so the lists can be compared whatever order Get
            // returns.
            return manager.Get(0, long.MaxValue / 10000, 100).Select(p => p.OriginalPath).OrderBy(p => p).ToList();
        }

        [Fact]
        public void IndexesTheFolderTreeAndFollowsItsChanges()
        {
            string first = Photo("a.jpg", "2011:05:01 10:00:00");
            string twin = Photo("twin.jpg", "2011:05:01 10:00:00");
            string sub = Photo(Path.Combine("sub", "b.jpg"), "2011:05:02 10:00:00");
            string gone = Photo(Path.Combine("gone", "c.jpg"), "2011:05:03 10:00:00");
            Photo(Path.Combine(".hidden", "d.jpg"), "2011:05:04 10:00:00");
            // Of the six files, three are expected to show. The pair with equal times fills one
            // slot, and the folder named .hidden and the file without EXIF data are left out.
            File.WriteAllBytes(Path.Combine(dir, "noexif.jpg"), TestJpeg.Encode(16, 12));

            manager.DirPath = dir;
            manager.Synchronize();

            List<string> shown = Shown();
            Assert.Equal(3, shown.Count);
            Assert.Contains(sub, shown);
            Assert.Contains(gone, shown);
            // Which file of the pair is shown is not fixed, so the test finds it instead of
            // assuming.
            string shownTwin = shown.Single(p => p == first || p == twin);
            Assert.Equal(1, completed);
            // The last status of a run reports cluster building.
            Assert.True(statuses.Last().IsBuildingClusters);

            // The twin waiting with the same time takes the deleted one's place; a new photo, a
            // deleted one and a deleted folder are picked up.
            File.Delete(shownTwin);
            string added = Photo(Path.Combine("sub", "e.jpg"), "2011:05:05 10:00:00");
            File.Delete(sub);
            Directory.Delete(Path.Combine(dir, "gone"), true);
            Synchronize();

            // Left after this run: the waiting file of the pair and the added photo. The deleted
            // photo and the deleted folder are gone.
            Assert.Equal(new[] { first == shownTwin ? twin : first, added }.OrderBy(p => p), Shown());
            Assert.Equal(2, completed);

            // With nothing changed, the hidden folder is not picked up and dropped again, so
            // nothing is rebuilt.
            int statusCount = statuses.Count;
            Synchronize();
            // No status at all means no files were read and no clusters were rebuilt.
            Assert.Equal(statusCount, statuses.Count);
        }

        [Fact]
        public void ADeletedWaitingTwinIsNotPromoted()
        {
            string first = Photo("a.jpg", "2011:05:01 10:00:00");
            string twin = Photo("twin.jpg", "2011:05:01 10:00:00");
            manager.DirPath = dir;
            manager.Synchronize();
            string shown = Shown().Single();

            // This deletes the file of the pair that is not shown.
            File.Delete(shown == first ? twin : first);
            Synchronize();
            Assert.Equal(new[] { shown }, Shown());

            File.Delete(shown);
            Synchronize();
            // The waiting file was already gone, so deleting the shown one leaves nothing to show.
            Assert.Empty(Shown());
        }

        [Fact]
        public void ReportsProgressEveryTenFiles()
        {
            // Ten photos, one second apart, from 10:00:00 to 10:00:09.
            for (int i = 0; i < 10; i++)
            {
                Photo("p" + i + ".jpg", "2011:05:01 10:00:0" + i);
            }
            manager.DirPath = dir;
            manager.Synchronize();

            // Ten files give one progress status with a count of 10, then one cluster status.
            Assert.Equal(2, statuses.Count);
            Assert.Equal(10, statuses[0].CompletedFileCount);
            Assert.False(statuses[0].IsBuildingClusters);
            Assert.True(statuses[1].IsBuildingClusters);
        }

        [Fact]
        public void AnswersTheTimelinesQueries()
        {
            // The first three photos lie within two seconds of each other; the fourth is a month
            // later.
            string[] dates = { "2011:05:01 10:00:00", "2011:05:01 10:00:01", "2011:05:01 10:00:02", "2011:06:01 10:00:00" };
            foreach (string date in dates)
            {
                Photo(date.Replace(":", "").Replace(" ", "") + ".jpg", date);
            }
            manager.DirPath = dir;
            manager.Synchronize();
            long[] keys = dates.Select(d => Ticks(d) / 10000).ToArray();

            // Both bounds are inclusive. keys[0] to keys[2] holds photos 0, 1 and 2, so the count
            // is 3.
            Assert.Equal(3, manager.Count(keys[0], keys[2]));
            // Taking 1 off keys[3] leaves out the fourth photo, so only photos 1 and 2 are
            // counted.
            Assert.Equal(2, manager.Count(keys[1], keys[3] - 1));
            Assert.Equal(3, manager.Get(keys[0], keys[2], 10).Count);
            // The limit of 2 caps the result, although 4 photos lie in range.
            Assert.Equal(2, manager.Get(keys[0], keys[3], 2).Count);
            Assert.Empty(manager.Get(keys[3] + 1, keys[3] + 1000, 10));

            // Block bounds are in ticks. The first block begins at the first photo and the last
            // block ends at the fourth.
            List<DisplayBlock> blocks = manager.GetDisplayBlocks(keys[0], keys[3]);
            Assert.Equal(4, blocks.Sum(b => b.PictureCount));
            Assert.Equal(Ticks(dates[0]), blocks.First().Begin);
            Assert.Equal(Ticks(dates[3]), blocks.Last().End);
            Assert.Equal(3, manager.GetDisplayBlocks(keys[0], keys[2]).Sum(b => b.PictureCount));

            // Next and previous are strict: next after keys[0] is photo 1, and nothing comes after
            // the last photo or before the first.
            Assert.Equal(Ticks(dates[1]), manager.GetNextPicture(keys[0]).Time);
            Assert.Null(manager.GetNextPicture(keys[3]));
            Assert.Equal(Ticks(dates[2]), manager.GetPrevPicture(keys[3]).Time);
            Assert.Null(manager.GetPrevPicture(keys[0]));
        }

        [Fact]
        public void StarsAndRotations()
        {
            string[] dates = { "2011:05:01 10:00:00", "2011:05:02 10:00:00", "2011:05:03 10:00:00" };
            foreach (string date in dates)
            {
                Photo(date.Substring(0, 10).Replace(":", "") + ".jpg", date);
            }
            manager.DirPath = dir;
            manager.Synchronize();
            Picture[] pictures = manager.Get(0, long.MaxValue / 10000, 10).OrderBy(p => p.Time).ToArray();

            foreach (Picture picture in pictures)
            {
                // Starring all three raises 3 changes, and unstarring the middle one raises a 4th.
                // That leaves photos 0 and 2 starred.
                picture.FlipStar();
            }
            pictures[1].FlipStar();
            Assert.Equal(4, starChanges);
            Assert.Equal(new[] { pictures[0], pictures[2] }, manager.GetStaredPictures(pictures[0].Time, pictures[2].Time));
            // These bounds are in ticks and inclusive. Moving the lower bound 1 tick past photo 0
            // leaves only photo 2.
            Assert.Equal(new[] { pictures[2] }, manager.GetStaredPictures(pictures[0].Time + 1, pictures[2].Time));
            Assert.Empty(manager.GetStaredPictures(pictures[0].Time + 1, pictures[2].Time - 1));

            // A starred photo whose file is deleted leaves the starred list.
            File.Delete(pictures[2].OriginalPath);
            Synchronize();
            Assert.Equal(new[] { pictures[0] }, manager.GetStaredPictures(pictures[0].Time, pictures[2].Time));

            Picture rotated = pictures[0];
            // The 16x12 photo is 4:3, so its small thumbnail is 120x90. A quarter turn swaps it to
            // 90x120.
            Assert.Equal(new System.Drawing.Size(120, 90), rotated.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_S));
            rotated.RotateRight();
            Assert.Equal(ThumbnailAngle.THUMB_ANGLE_90, rotated.Angle);
            Assert.Equal(new System.Drawing.Size(90, 120), rotated.GetThumbnailSize(ThumbnailSize.THUMB_SIZE_S));
            rotated.RotateLeft();
            // From 90, two left turns give 0 and then 270. With the one right turn, that makes 3
            // angle changes.
            rotated.RotateLeft();
            Assert.Equal(ThumbnailAngle.THUMB_ANGLE_270, rotated.Angle);
            Assert.Equal(3, angleChanges);
        }
    }
}
