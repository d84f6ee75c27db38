/*
 * Runs one background lookup for PictureCanvas. Find converts the stored tick range to
 * milliseconds and asks the canvas for display blocks. It then collects the pictures spanning from
 * the first block's Begin to the last block's End. The result goes out through
 * DisplayPictureFinded, and RenderingThreadPool.EndCallback is called afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Linq;

namespace Phistory {
    class DisplayPictureFinder {
        public delegate void FindDisplayPictureEventHandler(object sender, FindDisplayPictureEventArgs e);
        public event FindDisplayPictureEventHandler DisplayPictureFinded;

        PictureCanvas PictureCanvas;

        long BackGroundBegin;
        long BackGroundEnd;

        public DisplayPictureFinder(PictureCanvas pictureCanvas, long backGroundBegin, long backGroundEnd) {
            this.PictureCanvas = pictureCanvas;
            this.BackGroundBegin = backGroundBegin;
            this.BackGroundEnd = backGroundEnd;
        }

        public void Find() {
            List<DisplayBlock> displayBlocks = PictureCanvas.GetDisplayBlocks(BackGroundBegin / TimeSpan.TicksPerMillisecond, BackGroundEnd / TimeSpan.TicksPerMillisecond);
            List<Picture> displayPictures;
            if (displayBlocks.Count != 0) {
                displayPictures = PictureCanvas.GetDisplayPictures(displayBlocks.First().Begin, displayBlocks.Last().End);
            } else {
                displayPictures = new List<Picture>();
            }

            // The event is raised without a null check, so a handler must be attached before Find
            // runs; Render subscribes before enqueueing. When there are no blocks, handlers get an
            // empty picture list.
            DisplayPictureFinded(this, new FindDisplayPictureEventArgs(displayPictures, displayBlocks));

            RenderingThreadPool.EndCallback();
        }
    }
}
