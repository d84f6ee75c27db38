/*
 * Represents one photo: its file path, time, original size, rotation angle, star flag and a node
 * for clustering by time. Changing the angle or star raises an event, and the rotated width and
 * height follow the angle. Thumbnails come from one FileDataStore shared by every picture:
 * GetPhImage returns a PhImage at once and fills it from the store or, on a miss, from an
 * ImageControlCreator queued on the thread pool, while RegistSmallThumbnail stores a small
 * thumbnail made from a given bitmap. Equality and hashing use the path; ordering uses the time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Phistory.Properties;

namespace Phistory
{
    /// <summary>
    /// 写真１枚を表すクラス
    /// </summary>
    [Serializable]
    public class Picture : TimeOwner, IComparable<Picture>
    {
        // Pict Thumbnail Store
        private static FileDataStore ThumbStore = null;
        /// <summary>
        /// Guards creation and lookup of the shared store; the thumbnail work itself runs on pool
        /// threads outside this lock.
        /// </summary>
        private static readonly object ThumbStoreLock = new object();
        public delegate void BusyEnter();
        public delegate void BusyExit();

        public string OriginalPath
        {
            get;
            set;
        }

        public float VerticalPosition
        {
            get;
            set;
        }

        private ThumbnailAngle _Angle;
        public ThumbnailAngle Angle
        {
            get { return _Angle; }
            // AngleChanged is raised on every assignment, even when the value is unchanged.
            set { 
                _Angle = value;
                AngleChanged(this, new EventArgs());
            }
        }
        public event EventHandler AngleChanged;

        /// <summary>
        /// Built once in the constructor and also supplies Priority.
        /// </summary>
        public readonly ClusterNode<Picture> ClusterNode;

        public int Priority
        {
            get { return ClusterNode.Priority; }
        }

        public int OriginalWidth
        {
            get;
            set;
        }

        public int OriginalHeight
        {
            get;
            set;
        }

        /// <summary>
        /// A 90 or 270 turn swaps the sides, so a 4000 by 3000 photo at 90 gives RotatedWidth 3000.
        /// </summary>
        public int RotatedWidth
        {
            get
            {
                if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_0) || Angle.Equals(ThumbnailAngle.THUMB_ANGLE_180))
                {
                    return OriginalWidth;
                }
                else
                {
                    return OriginalHeight;
                }

            }
        }

        public int RotatedHeight
        {
            get
            {
                if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_0) || Angle.Equals(ThumbnailAngle.THUMB_ANGLE_180))
                {
                    return OriginalHeight;
                }
                else
                {
                    return OriginalWidth;
                }
            }
        }

        /// <summary>
        /// Orders by the cluster node's priority, lowest first when passed to List.Sort.
        /// </summary>
        public static int PriorityComparison(Picture a, Picture b)
        {
            return a.Priority.CompareTo(b.Priority);
        }

        /// <summary>
        /// Left out of serialization, and field initializers do not run when such an object is
        /// deserialized, so a restored picture starts at 0 rather than 1.0.
        /// </summary>
        [NonSerialized]
        public double DisplayOpacity = 1.0;


        /// <summary>
        /// Pictureの初期化
        /// </summary>
        /// <param name="time">いつの写真か。UTCミリ秒</param>
        /// <param name="originalPath">オリジナルのパス（キャッシュ用のファイル名にも使われる）</param>
        public Picture(long time, string originalPath, int imageWidth, int imageHeight, ThumbnailAngle angle)
        {
            Time = time;
            // A random value fixed at construction, not derived from the photo.
            VerticalPosition = (float)Util.RandomGenerator.NextDouble();
            OriginalPath = originalPath;
            // The cluster node is keyed by the time in whole milliseconds. For example, 1234567890
            // ticks become 123456.
            ClusterNode = new ClusterNode<Picture>(time / TimeSpan.TicksPerMillisecond, this);
            OriginalWidth = imageWidth;
            OriginalHeight = imageHeight;
            // Backing fields are set directly so StarChanged and AngleChanged are not raised
            // before anyone can subscribe.
            this._IsStared = false;
            this._Angle = angle;
        }

        public static int TimeComparison(Picture a, Picture b)
        {
            // Returns the sign of the difference rather than the difference itself, since a long
            // difference does not fit the int result.
            long diff = a.Time - b.Time;
            if (diff < 0)
                return -1;
            else if (diff > 0)
                return 1;
            else
                return 0;
        }

        public static int OriginalPathComparison(Picture a, Picture b)
        {
            // String.Compare uses the current culture and is case-sensitive, while store keys use
            // the lowered path.
            return String.Compare(a.OriginalPath, b.OriginalPath);
        }

        /// <summary>
        /// Windowsエクスプローラを起動し、写真ファイルの位置を示す
        /// </summary>
        public void OpenFolder()
        {
            // The /select, switch opens the containing folder with the file highlighted.
            Process.Start("EXPLORER.EXE", "/select," + OriginalPath);
        }

        private bool _IsStared;
        public event EventHandler StarChanged;

        public bool IsStared
        {
            get { return _IsStared; }
            set { 
                _IsStared = value;
                StarChanged(this, new EventArgs());
            }
        }

        public void FlipStar()
        {
            if (IsStared)
            {
                IsStared = false;
            }
            else
            {
                IsStared = true;
            }
        }

        public void RotateLeft()
        {
            // Steps the angle back by 90: 0 to 270, 90 to 0, 180 to 90, and any other angle to
            // 180.
            if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_0))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_270;
            }
            else if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_90))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_0;
            }
            else if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_180))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_90;
            }
            else
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_180;
            }
        }

        public void RotateRight()
        {
            // Steps forward by 90 in the order 0, 90, 180, 270, wrapping to 0; any other angle
            // also gives 0.
            if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_0))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_90;
            }
            else if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_90))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_180;
            }
            else if (Angle.Equals(ThumbnailAngle.THUMB_ANGLE_180))
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_270;
            }
            else
            {
                this.Angle = ThumbnailAngle.THUMB_ANGLE_0;
            }
        }
        

        /// <summary>
        /// 画像サイズを計算し返す
        /// </summary>
        /// <param name="size">サムネサイズ</param>
        /// <returns>縦横のうち長い方が最大値となるようリサイズしたときの縦横サイズ</returns>
        public Size GetThumbnailSize(ThumbnailSize size)
        {
            // Uses the rotated sides so the result matches the thumbnail after rotation: a 4000 by
            // 3000 photo at angle 90 with a size value of 200 has rotated sides 3000 by 4000 and
            // gives 200*3000/4000 = 150 by 200.
            int width;
            int height;
            if (RotatedWidth > RotatedHeight)
            {
                width = size.Value;
                height = (int)(((float)(size.Value * RotatedHeight)) / ((float)RotatedWidth));
            }
            else
            {
                width = (int)(((float)(size.Value * RotatedWidth)) / ((float)RotatedHeight));
                height = size.Value;
            }
            return new Size(width, height);
        }

        /// <summary>
        /// 事前に作ったサムネイルを非同期でFileDataStoreに格納する
        /// </summary>
        public void RegistSmallThumbnail(Bitmap registBitmap)
        {
            lock (ThumbStoreLock)
            {
                // The store is created on first use and is shared by every picture, so one lock
                // for all pictures guards it.
                if (ThumbStore == null)
                {
                    ThumbStore = new FileDataStore("thumbs");
                }
                byte[] thumbBytes;
                // Nothing is queued when a small thumbnail is already stored for this path and
                // angle, and registBitmap then stays with the caller; when queued, the creator
                // disposes it after scaling.
                thumbBytes = ThumbStore.Get(OriginalPath.ToLower() + "/" + Angle + "/" + ThumbnailSize.THUMB_SIZE_S);
                if (thumbBytes == null)
                {
                    ImageControlCreator imageControlCreator = new ImageControlCreator(ThumbStore, null, OriginalPath, ThumbnailSize.THUMB_SIZE_S, Angle, registBitmap);
                    // Empty handlers keep the creator's direct event calls valid, and registration
                    // therefore shows no busy state.
                    imageControlCreator.ImageControlProccessingEntered += () => { return; };
                    imageControlCreator.ImageControlProccessingExited += () => { return; };
                    ThreadPool.QueueUserWorkItem(imageControlCreator.CreateImageControl);
                }
            }
        }

        /// <summary>
        /// 写真を表すImageControlを作成する
        /// キャッシュにサムネがあればそれを設定し、なければ別スレッドで作成してから設定する。
        /// </summary>
        /// <param name="size">サムネ１つのサイズ</param>
        /// <returns>サムネ画像を表示するPhImage</returns>
        public PhImage GetPhImage(ThumbnailSize size, BusyEnter busyEnter, BusyExit busyExit) { 
            // The PhImage is returned at once; its source is set later on its dispatcher, either
            // from the stored bytes or by the queued creator.
            PhImage image = new PhImage(this);
            lock (ThumbStoreLock)
            {

                if (ThumbStore == null)
                {
                    ThumbStore = new FileDataStore("thumbs");
                }
                byte[] thumbBytes;
                // The key includes the angle, so a rotated picture has its own separate
                // thumbnails.
                thumbBytes = ThumbStore.Get(OriginalPath.ToLower() + "/" + Angle + "/" + size);
                if (thumbBytes != null){
                    image.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        try
                        {
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.StreamSource = new MemoryStream(thumbBytes);
                            bitmap.EndInit();
                            image.Source = bitmap;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.StackTrace);
                        }
                    }));
                } else {
                    ImageControlCreator imageControlCreator = new ImageControlCreator(ThumbStore, image, OriginalPath, size, Angle, null);
                    // busyEnter and busyExit run on the pool thread that raises the events, not on
                    // the UI thread.
                    imageControlCreator.ImageControlProccessingEntered += () => { busyEnter(); };
                    imageControlCreator.ImageControlProccessingExited += () => { busyExit(); };
                    ThreadPool.QueueUserWorkItem(imageControlCreator.CreateImageControl);
                }
            }
            return image;
        }

        public override int GetHashCode()
        {
            // Hash and equality use only the path, case-sensitively, so two Pictures with one path
            // are equal whatever their time or angle.
            return OriginalPath.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Picture other = obj as Picture;
            return other != null && OriginalPath.Equals(other.OriginalPath);
        }

        public int CompareTo(Picture other)
        {
            // Orders by time alone, the same as TimeComparison.
            return this.Time.CompareTo(other.Time);
            
        }
    }
}
