/*
 * Holds the few EXIF fields read from a JPEG: the capture date string, pixel width and height, a
 * rotation angle and an optional thumbnail bitmap. Util.ReadMinExif creates one and fills it while
 * scanning tags. IsBasicInfoFilled tells it whether it can stop scanning, and whether it must take
 * the size from the frame header instead.
 */
using System;

namespace Phistory
{
    // 日付、サムネイル、回転有無、サムネイルサイズ取得に必要な最小限のEXIF情報
    class MinExifData
    {
        // DateString
        public string DateTime = null;

        private int orientation = 0;

        public int Orientation
        {
            private get
            {
                return orientation;
            }
            set
            {
                // Orientation values 1, 3, 6 and 8 map to 0, 180, 90 and 270 degrees; 2, 5, 7 and
                // any other value leave Angle as it was, 0 degrees unless set before.
                switch (value)
                {
                    case 1:
                        Angle = ThumbnailAngle.THUMB_ANGLE_0;
                        break;
                    case 3:
                        Angle = ThumbnailAngle.THUMB_ANGLE_180;
                        break;
                    case 6:
                        Angle = ThumbnailAngle.THUMB_ANGLE_90;
                        break;
                    case 8:
                        Angle = ThumbnailAngle.THUMB_ANGLE_270;
                        break;
                    case 5:
                    case 2:
                    case 7:
                    default:
                        break;
                }
            }
        }

        // fallback
        public ThumbnailAngle Angle = ThumbnailAngle.THUMB_ANGLE_0;

        // Evaluated
        public int ImageWidth = 0;
        // Evaluated
        public int ImageHeight = 0;

        // thumbnail
        public System.Drawing.Bitmap ThumbnailBitmap = null;

        /// <summary>
        /// DateTime, ImageWidth, ImageHeightが全て埋まっていることを確認します
        /// </summary>
        /// <returns></returns>
        public bool IsBasicInfoFilled()
        {
            if ((DateTime != null) && (ImageWidth != 0) && (ImageHeight != 0))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
