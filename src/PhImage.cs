/*
 * Image control that carries the Picture it displays, passed at construction.
 */
using System.Windows.Controls;

namespace Phistory {
    public class PhImage : Image {
        public Picture SourcePicture;

        public PhImage(Picture sourcePicture) {
            this.SourcePicture = sourcePicture;
        }
    }
}
