/*
 * Holds the single Picture reference passed at construction.
 */
namespace Phistory
{
    class DateComparablePicture
    {
        Picture picture;

        public DateComparablePicture(Picture picture)
        {
            this.picture = picture;
        }
    }
}
