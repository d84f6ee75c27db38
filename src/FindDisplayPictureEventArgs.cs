/*
 * Event data carrying the pictures and display blocks to show. The constructor stores both list
 * references in public fields without copying them.
 */
using System;
using System.Collections.Generic;

namespace Phistory
{
    public class FindDisplayPictureEventArgs : EventArgs
    {
        public List<Picture> DisplayPictures;
        public List<DisplayBlock> DisplayBlocks;

        public FindDisplayPictureEventArgs(List<Picture> displayPictures,
                                           List<DisplayBlock> displayBlocks)
        {
            this.DisplayBlocks = displayBlocks;
            this.DisplayPictures = displayPictures;
        }
    }
}
