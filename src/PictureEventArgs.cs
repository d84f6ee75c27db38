/*
 * Carries a thumbnail's encoded bytes together with an Image control, both stored as given.
 */
using System;
using System.Windows.Controls;

namespace Phistory
{
    public class PictureEventArgs: EventArgs
    {
        public byte[] ThumbBytes;
        public Image ImageControl;

        public PictureEventArgs(byte[] thumbBytes, Image imageControl) {

            ThumbBytes = thumbBytes;
            ImageControl = imageControl;
        }
    }
}
