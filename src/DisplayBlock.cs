/*
 * Describes one time span of the display and the number of pictures in it, with its midpoint
 * computed once at construction.
 */
namespace Phistory
{
    /// <summary>
    /// 画像の表示区間を表す
    /// </summary>
    public class DisplayBlock
    {
        public long Begin;
        public long End;
        public long Center;
        public int PictureCount;

        /// <summary>
        /// DisplayBlockの初期化
        /// </summary>
        /// <param name="begin">表示区間開始ポイント（UTCミリ秒）</param>
        /// <param name="end">表示区間終了ポイント（UTCミリ秒）</param>
        /// <param name="pictureCount">当該表示区間の画像枚数</param>
        public DisplayBlock(long begin, long end, int pictureCount)
        {
            Begin = begin;
            End = end;
            // Integer division truncates, so begin 1000 and end 2001 give 1500.
            Center = (begin + end) / 2;
            PictureCount = pictureCount;
        }
    }
}
