/*
 * Keeps an in-memory picture of a directory tree and reports file changes to an IObjectManager.
 * Synchronize lists every non-hidden folder under DirPath and compares each against
 * MonitoredDirTable, which maps full paths to MonitoredDirectoryInfo snapshots, then drops
 * snapshots whose folders are gone. New files are passed to Manager.Add, changed files to Remove
 * then Add, and vanished files to Remove. Only files matching Pattern are tracked.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Phistory
{
	[Serializable]
	class FileWatcher
	{
		public String DirPath;
		private String Pattern;
		private IObjectManager Manager;

		/// <summary>
		/// Keyed by full directory path; filled through
		/// MonitoredDirectoryInfo.CreateMonitoredDirectoryInfo and pruned at the end of
		/// Synchronize.
		/// </summary>
		private Hashtable MonitoredDirTable = new Hashtable();

		public FileWatcher(IObjectManager manager, String dirPath, String pattern)
		{
			this.Manager = manager;
			this.Pattern = pattern;
			this.DirPath = dirPath;
		}

		public void SetManager(IObjectManager manager)
		{
			if (this.Manager != manager)
			{
				this.Manager = manager;
			}
		}

		/* 探索対象となるディレクトリとそのサブフォルダのうち、隠し属性を持たないディレク トリをすべて登録する */
		private void AddDiskDirTable(Hashtable diskDirTable, DirectoryInfo dir)
		{
			// The starting folder is added even when hidden; only subfolders are filtered.
			diskDirTable.Add(dir.FullName, dir);
			DirectoryInfo[] subDirs = dir.GetDirectories();
			foreach (DirectoryInfo subDir in subDirs)
			{
				if((subDir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
				AddDiskDirTable(diskDirTable, subDir);
			}
		}

		private void CompareDirectoryInfo(DirectoryInfo diskDirectory)
		{

			if (MonitoredDirTable.Contains(diskDirectory.FullName))
			{
				MonitoredDirectoryInfo memoryDirectory = (MonitoredDirectoryInfo)MonitoredDirTable[diskDirectory.FullName];

				// Files are re-listed only when the folder's write time differs from the
				// snapshot's; if the times match, the folder's files are not checked at all.
				if (!memoryDirectory.LastWriteTimeUtc.Equals(diskDirectory.LastWriteTimeUtc))
				{
					/* includes a new file or an updated file */
					FileInfo[] newFileList = diskDirectory.GetFiles(this.Pattern);
					foreach (FileInfo diskFile in newFileList)
					{
						/* new file */
						if (!memoryDirectory.FileTable.Contains(diskFile.FullName))
						{
							Console.WriteLine("detect new file on disk:" + diskFile.FullName);
							memoryDirectory.FileTable.Add(diskFile.FullName, diskFile);
							Manager.Add(diskFile);
						}
							/* updated file */
						else if (!diskFile.LastWriteTimeUtc.Equals(((FileInfo)memoryDirectory.FileTable[diskFile.FullName]).LastWriteTimeUtc))
						{
							Console.WriteLine("detect updated file on disk:" + diskFile.FullName);
							memoryDirectory.FileTable[diskFile.FullName] = diskFile;
							// An update is reported as a removal followed by an addition, so the
							// manager rebuilds its entry from the new file.
							Manager.Remove(diskFile);
							Manager.Add(diskFile);
						}
					}

					/* check if any file is deleted  */
					ArrayList deletedList = new ArrayList();
					foreach (FileInfo memoryFile in memoryDirectory.FileTable.Values)
					{
						if (!File.Exists(memoryFile.FullName))
						{
							Console.WriteLine("detect deleted file on memory:" + memoryFile.FullName);
							deletedList.Add(memoryFile);
						}
					}
					foreach (FileInfo deleted in deletedList)
					{
						memoryDirectory.FileTable.Remove(deleted.FullName);
						Manager.Remove(deleted);
					}

				}

				DirectoryInfo[] subDirList = diskDirectory.GetDirectories();
				foreach (DirectoryInfo subDir in subDirList)
				{
					// Subfolders are visited here and again from Synchronize, which walks every
					// folder from the disk table; a folder seen here for the first time is
					// registered on the earlier visit. Hidden folders stay out, as in the disk table.
					if((subDir.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
					this.CompareDirectoryInfo(subDir);
				}
			}
			else
			{
				Console.WriteLine("detect new directory on disk:" + diskDirectory.FullName);
				// Creating the snapshot registers every matching file with the manager, so a new
				// folder's files count as added.
				MonitoredDirectoryInfo.CreateMonitoredDirectoryInfo(MonitoredDirTable, diskDirectory, this.Pattern, Manager);
			}
		}

		public void Synchronize()
        {
        	
            // With no root set, nothing is scanned and the tables stay as they are.
            if (DirPath == null)
            {
                return;
            }


			Hashtable currentDiskDirTable = new Hashtable();
			this.AddDiskDirTable(currentDiskDirTable, new DirectoryInfo(DirPath));
			foreach (DirectoryInfo dir in currentDiskDirTable.Values)
			{
				CompareDirectoryInfo(dir);
			}

			/*  check if any directory is deleted */
			List<MonitoredDirectoryInfo> deleted = new List<MonitoredDirectoryInfo>();
			// A folder missing from the fresh disk table, whether deleted or now hidden, has each
			// of its tracked files removed from the manager before its snapshot is dropped.
			foreach (MonitoredDirectoryInfo memDir in MonitoredDirTable.Values)
			{
				if (!currentDiskDirTable.ContainsKey(memDir.FullName))
				{
					Console.WriteLine("detect deleted directory on memory:" + memDir.FullName);
					deleted.Add(memDir);
				}
			}
			foreach (MonitoredDirectoryInfo dir in deleted)
			{
				foreach (FileInfo file in dir.FileTable.Values)
				{
					Manager.Remove(file);
				}
				MonitoredDirTable.Remove(dir.FullName);
			}
		}
	}
}
