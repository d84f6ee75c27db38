using System;

namespace Phistory
{
 	/// <summary>
 	/// Fixed set of thumbnail rotations in degrees; equality compares only Value.
 	/// Serializable because each Picture keeps its angle in the saved index.
 	/// </summary>
 	[Serializable]
 	public class ThumbnailAngle
	{
		public static ThumbnailAngle THUMB_ANGLE_0 = new ThumbnailAngle(0);
		public static ThumbnailAngle THUMB_ANGLE_90 = new ThumbnailAngle(90);
		public static ThumbnailAngle THUMB_ANGLE_180 = new ThumbnailAngle(180);
		public static ThumbnailAngle THUMB_ANGLE_270 = new ThumbnailAngle(270);
		public readonly int Value;

		private ThumbnailAngle(int value)
		{
			this.Value = value;
		}

	 	public override string ToString()
        {
            return this.Value.ToString();
        }

		public override Boolean Equals(Object obj)
		{
			ThumbnailAngle other = obj as ThumbnailAngle;
			return (other != null && this.Value == other.Value);
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}
	}
}
