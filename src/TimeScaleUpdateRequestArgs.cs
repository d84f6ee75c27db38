using System;

namespace Phistory
{
    /// <summary>
    /// Asks the timeline to move by TimeDelta ticks and to change its ticks per pixel by
    /// ScaleDelta; the viewer sends (newPicture.Time - oldPicture.Time, 0).
    /// </summary>
    public class TimeScaleUpdateRequestArgs : EventArgs
    {
        public long TimeDelta;
        public long ScaleDelta;

        public TimeScaleUpdateRequestArgs(long timeDelta, long scaleDelta)
        {
            this.TimeDelta = timeDelta;
            this.ScaleDelta = scaleDelta;
        }
    }
}
