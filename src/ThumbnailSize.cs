/*
 * A fixed set of thumbnail sizes: three shared instances holding 800, 160 and 120, and the private
 * constructor allows no others. ToString, equality and hashing all go by Value, so two instances
 * with the same number match.
 */
using System;

namespace Phistory
{
 	public class ThumbnailSize
	{
		public static ThumbnailSize THUMB_SIZE_L = new ThumbnailSize(800);
		public static ThumbnailSize THUMB_SIZE_M = new ThumbnailSize(160);
		public static ThumbnailSize THUMB_SIZE_S = new ThumbnailSize(120);
		public readonly int Value;

		private ThumbnailSize(int value)
		{
			this.Value = value;
		}
      
	 	public override string ToString()
        {
            return this.Value.ToString();
        }
		
		public override Boolean Equals(Object obj)
		{
			// Null and objects of another type are not equal.
			ThumbnailSize other = obj as ThumbnailSize;
			return (other != null && this.Value == other.Value);
		}
		
		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}
	}
}
