/*
 * Progress data for PictureManager's status event: the file just handled (null at the rebuild
 * notice), the count of files handled so far, and whether cluster building is starting.
 */
using System;
using System.IO;

namespace Phistory
{
	public class SynchronizeStatusEventArgs : EventArgs
	{
		public FileInfo FileInfo;
		public Int32 CompletedFileCount;
		public Boolean IsBuildingClusters;

		public SynchronizeStatusEventArgs(FileInfo fileInfo, Int32 completedFileCount, Boolean isBuildingClusters)
		{
			this.FileInfo = fileInfo;
			this.CompletedFileCount = completedFileCount;
			this.IsBuildingClusters = isBuildingClusters;
		}
	}
}
