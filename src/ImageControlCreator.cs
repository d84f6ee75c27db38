/*
 * Makes JPEG thumbnails of one picture on a worker thread, stores them in a FileDataStore and,
 * when a PhImage is given, shows the requested size on it. A static table keyed by lowered path
 * and angle records which work is running, so concurrent requests for the same picture wait on one
 * lock object instead of decoding the file twice. The first key added raises the entered event and
 * removal of the last raises the exited event, giving callers one busy state across all running
 * work. CreateImageControl is the entry point, queued on the thread pool; CreateThumbnail does the
 * scaling and rotation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Phistory
{
    public class ImageControlCreator
    {
        public delegate void EnterImageControlProccessingHandler();
        public delegate void ExitImageControlProccessingHandler();

        /// <summary>
        /// Maps a lowered path plus angle to the lock object its creating thread holds while
        /// working; the size is left out of the key, so requests for any size of one picture and
        /// angle share one creator. It is only read or changed under a lock on the dictionary
        /// itself.
        /// </summary>
        private static Dictionary<string, object> InProcessDict = new Dictionary<string, object>();

        public event EnterImageControlProccessingHandler ImageControlProccessingEntered;
        public event ExitImageControlProccessingHandler ImageControlProccessingExited;

        private PhImage ReturnImage;
        private string OriginalPath;
        private ThumbnailSize Size;
        private ThumbnailAngle Angle;
        private FileDataStore ThumbStore;
        /// <summary>
        /// A bitmap supplied by the caller; when set it is scaled straight to the requested size
        /// with no file read, and this object disposes it after scaling.
        /// </summary>
        private Bitmap RegistBitmap;
        public ImageControlCreator(FileDataStore thumbStore, PhImage retImage, string originalPath, ThumbnailSize size, ThumbnailAngle angle, Bitmap registBitmap)
        {
            this.ThumbStore = thumbStore;
            this.ReturnImage = retImage;
            this.OriginalPath = originalPath;
            this.Size = size;
            this.Angle = angle;
            this.RegistBitmap = registBitmap;
        }


        /// <summary>
        /// サムネイルを作成してFileDataStoreに格納し、ReturnImageがあればそこに設定する
        /// </summary>
        /// <param name="state">未使用</param>
        public void CreateImageControl(Object state)
        {
            bool make = false;
            object lockObj = null;
            byte[] thumbBytes = null;
            
            Thread.Sleep(10);
            lock (InProcessDict)
            {
                // 他のスレッドで扱っているかを診断
                thumbBytes = ThumbStore.Get(OriginalPath.ToLower() + "/" + Angle + "/" + Size);
                if (thumbBytes == null)
                {
                    if (InProcessDict.ContainsKey(OriginalPath.ToLower() + "/" + Angle))
                    {
                        // ほかスレッドで作成中だったら完了を待って改めて読み込む
                        lockObj = InProcessDict[OriginalPath.ToLower() + "/" + Angle];
                        
                    }
                    else
                    {
                        // まだだったら作成スレッドとする
                        make = true;
                        // The lock object is published here but taken below, outside the table's
                        // lock, so other threads can still check the table while the file is
                        // decoded.
                        lockObj = new object();
                        if (InProcessDict.Count == 0)
                        {
                            // Raised under the table's lock with the count checked before the add,
                            // so it fires only on the change from no running work to some.
                            ImageControlProccessingEntered();
                        }
                        InProcessDict.Add(OriginalPath.ToLower() + "/" + Angle, lockObj);
                    }
                }
            }
            if (lockObj != null)
            {
                lock (lockObj)
                {
                    if (make)
                    {
                        try
                        {
                            Bitmap originalBitmap = null;
                            if (RegistBitmap != null)
                            {
                                originalBitmap = RegistBitmap;
                            }
                            else if (Size.Equals(ThumbnailSize.THUMB_SIZE_S))
                            {
                                try
                                {
                                    originalBitmap = Util.GetExifThumbnail(OriginalPath, ReturnImage.SourcePicture.OriginalWidth, ReturnImage.SourcePicture.OriginalHeight, Size.Value);
                                }
                                catch (Exception)
                                {
                                    originalBitmap = null;
                                }
                            }
                            // A supplied or Exif bitmap yields only the requested size, stored
                            // under its own key.
                            if (originalBitmap != null)
                            {
                                Bitmap saveMe = CreateThumbnail(originalBitmap, Size, Angle);
                                originalBitmap.Dispose();
                                MemoryStream baos = new MemoryStream();
                                saveMe.Save(baos, ImageFormat.Jpeg);
                                saveMe.Dispose();
                                thumbBytes = baos.ToArray();
                                ThumbStore.Add(OriginalPath.ToLower() + "/" + Angle + "/" + Size, thumbBytes);
                                baos.Close();
                            }
                            else
                            {
                                // Otherwise the file is decoded once and all three sizes are
                                // cascaded from it: large from the file, middle from large, small
                                // from middle, each saved to the store.
                                Bitmap fileBitmap = new Bitmap(OriginalPath.ToLower());
                                Bitmap LargeThumbBitmap = CreateThumbnail(fileBitmap, ThumbnailSize.THUMB_SIZE_L, Angle);
                                // Disposing the original releases the file.
                                fileBitmap.Dispose();

                                MemoryStream baos = new MemoryStream();
                                LargeThumbBitmap.Save(baos, ImageFormat.Jpeg);
                                byte[] largeThumbBytes = baos.ToArray();
                                ThumbStore.Add(OriginalPath.ToLower() + "/" + Angle + "/" + ThumbnailSize.THUMB_SIZE_L, largeThumbBytes);
                                baos.Close();
                                if (Size == ThumbnailSize.THUMB_SIZE_L)
                                {
                                    thumbBytes = largeThumbBytes;
                                }

                                // Angle 0 is passed because the large bitmap is already rotated;
                                // the middle and small results are still stored under the
                                // requested angle.
                                Bitmap MiddleThumbBitmap = CreateThumbnail(LargeThumbBitmap, ThumbnailSize.THUMB_SIZE_M, ThumbnailAngle.THUMB_ANGLE_0);
                                LargeThumbBitmap.Dispose();
                                baos = new MemoryStream();
                                MiddleThumbBitmap.Save(baos, ImageFormat.Jpeg);
                                byte[] middleThumbBytes = baos.ToArray();
                                ThumbStore.Add(OriginalPath.ToLower() + "/" + Angle + "/" + ThumbnailSize.THUMB_SIZE_M, middleThumbBytes);
                                baos.Close();
                                if (Size == ThumbnailSize.THUMB_SIZE_M)
                                {
                                    thumbBytes = middleThumbBytes;
                                }

                                // A small thumbnail already in the store, such as one stored
                                // through RegistSmallThumbnail from a supplied bitmap, is kept
                                // rather than made again.
                                if (!ThumbStore.Contains(OriginalPath.ToLower() + "/" + Angle + "/" + ThumbnailSize.THUMB_SIZE_S))
                                {
                                    Bitmap SmallThumbBitmap = CreateThumbnail(MiddleThumbBitmap, ThumbnailSize.THUMB_SIZE_S, ThumbnailAngle.THUMB_ANGLE_0);
                                    baos = new MemoryStream();
                                    SmallThumbBitmap.Save(baos, ImageFormat.Jpeg);
                                    SmallThumbBitmap.Dispose();
                                    byte[] smallThumbBytes = baos.ToArray();
                                    ThumbStore.Add(OriginalPath.ToLower() + "/" + Angle + "/" + ThumbnailSize.THUMB_SIZE_S, smallThumbBytes);
                                    baos.Close();
                                    if (Size == ThumbnailSize.THUMB_SIZE_S)
                                    {
                                        thumbBytes = smallThumbBytes;
                                    }
                                }
                                MiddleThumbBitmap.Dispose();
                            }                      
                        }
                        catch (Exception e)
                        {
                            // A missing or undecodable file leaves thumbBytes null, so no image is
                            // set, and the key is still released below.
                            Console.WriteLine(e.StackTrace);
                        }
                    }
                    else
                    {
                        // A waiter reads whatever the creator stored. A creator that made only the
                        // small thumbnail from a supplied bitmap or the Exif data leaves the other
                        // sizes missing, so a missing size is requested again.
                        thumbBytes = ThumbStore.Get(OriginalPath.ToLower() + "/" + Angle + "/" + Size);
                        if (thumbBytes == null)
                        {
                            // By the time a waiter holds lockObj the creator has already removed
                            // its key, so the repeated call finds no entry unless another thread
                            // has added one, and then makes the size itself; Monitor locks are
                            // re-entrant, so calling while lockObj is held does not block this
                            // thread. The return stops this call from also setting the image,
                            // which the repeated call does.
                            CreateImageControl(state);
                            return;
                        }
                    }

                    // Only the creator removes its key and raises the exit event, under the same
                    // lock as the entered check, so the count test stays consistent and each exit
                    // matches an enter.
                    if (make)
                    {
                        lock (InProcessDict)
                        {
                            InProcessDict.Remove(OriginalPath.ToLower() + "/" + Angle);
                            if (InProcessDict.Count == 0)
                            {
                                ImageControlProccessingExited();
                            }
                        }
                    }

                }
            }
            // Reached by creators and waiters alike; WPF objects must be used on their own thread,
            // so the decode and assignment are queued to the PhImage's dispatcher. A null
            // thumbBytes makes the MemoryStream constructor throw, which the catch logs, leaving
            // the image empty.
            if (ReturnImage != null)
            {
                ReturnImage.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    try
                    {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.StreamSource = new MemoryStream(thumbBytes);
                        bitmap.EndInit();
                        ReturnImage.Source = bitmap;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.StackTrace);
                    }
                }));

            }

        }

        /// <summary>
        /// Scales so the longer side equals size.Value and the other keeps the aspect ratio, then
        /// rotates by angle. For a 3000 by 4000 bitmap and a size value of 160, the width is
        /// 160*3000/4000 = 120 and the height 160; a square bitmap takes the second branch and
        /// becomes 160 by 160. A 90 or 270 turn then swaps the output's width and height.
        /// </summary>
        private Bitmap CreateThumbnail(Bitmap originalBitmap, ThumbnailSize size, ThumbnailAngle angle)
        {

            int width;
            int height;
            if (originalBitmap.Width > originalBitmap.Height)
            {
                width = size.Value;
                height = (int)(((float)(size.Value * originalBitmap.Height)) / ((float)originalBitmap.Width));
            }
            else
            {
                width = (int)(((float)(size.Value * originalBitmap.Width)) / ((float)originalBitmap.Height));
                height = size.Value;
            }


            Bitmap ThumbBitmap = new Bitmap(originalBitmap, new Size(width, height));
            if (!angle.Equals(ThumbnailAngle.THUMB_ANGLE_0))
            {
                if (angle.Equals(ThumbnailAngle.THUMB_ANGLE_90))
                {
                    ThumbBitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
                else if (angle.Equals(ThumbnailAngle.THUMB_ANGLE_180))
                {
                    ThumbBitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                else if (angle.Equals(ThumbnailAngle.THUMB_ANGLE_270))
                {
                    ThumbBitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
            }
            return ThumbBitmap;
        }
    }
}
