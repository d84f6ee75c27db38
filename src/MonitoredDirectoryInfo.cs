/*
 * Snapshot of one directory for FileWatcher, holding its write time, attributes, full path and the
 * files that match a pattern, keyed by full path. Instances are made through
 * CreateMonitoredDirectoryInfo, which also inserts the snapshot into the caller's table, and
 * building one passes every listed file to the manager's Add.
 */
using System;
using System.Collections;
using System.IO;

namespace Phistory
{
	[Serializable]
	class MonitoredDirectoryInfo
	{

		public Hashtable FileTable { get; private set; }
		public DateTime LastWriteTimeUtc { get; private set; }
		public FileAttributes Attributes { get; private set; }
		public String FullName { get; private set; }
		public bool Exists
		{ 
			get
			{
				// Checked against the disk on every read, not taken from the snapshot.
				return Directory.Exists(this.FullName);
			}
		}
		private Int32 HashCode;
		private String Pattern;

		public static MonitoredDirectoryInfo CreateMonitoredDirectoryInfo(Hashtable directoryTable, DirectoryInfo dirInfo, String pattern, IObjectManager manager)
		{
			MonitoredDirectoryInfo monitoredDirInfo = new MonitoredDirectoryInfo(directoryTable, dirInfo, pattern, manager);
			// Hashtable.Add throws on a path that is already present, so callers check the table
			// first.
			directoryTable.Add(monitoredDirInfo.FullName, monitoredDirInfo);
			return monitoredDirInfo;
		}

		private MonitoredDirectoryInfo(Hashtable directoryTable, DirectoryInfo dirInfo, String pattern, IObjectManager manager)
		{
			this.Pattern = pattern;
			this.FileTable = new Hashtable();
			FileInfo[] files = dirInfo.GetFiles(this.Pattern);

			this.LastWriteTimeUtc = dirInfo.LastWriteTimeUtc;
			this.Attributes = dirInfo.Attributes;
			this.FullName = dirInfo.FullName;
			
			foreach (FileInfo file in files)
			{
				this.FileTable.Add(file.FullName, file);
				manager.Add(file);
			}

			HashCode = dirInfo.GetHashCode();
		}

		public override int GetHashCode()
		{
			return this.HashCode;
		}
	}
}
