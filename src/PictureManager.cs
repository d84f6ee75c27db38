/*
 * Holds the photo collection and answers time-range queries for it. FileWatcher drives it through
 * Add and Remove during Synchronize. Each JPEG's EXIF date becomes a tick key, and one picture per
 * tick lives in DateTree, PathTree and the cluster analyzer, while others with the same tick wait
 * in DuplicatedList and DuplicatedPathTree until Remove promotes one. Range, neighbor and count
 * queries go to ClusterAnalyzer, and starred pictures are kept in a time-sorted list.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phistory
{
	[Serializable]
	public class PictureManager : IObjectManager
	{
		public delegate void SynchronizeStatusEventHandler(Object sender, SynchronizeStatusEventArgs e);

		private static readonly DateTimeFormatInfo dtfi = new DateTimeFormatInfo();

		private FileWatcher Watcher;
		/// <summary>
		/// Primary pictures only, one per EXIF tick; PathTree holds the same pictures by path.
		/// </summary>
		private SortedDictionary<Int64, Picture> DateTree;
		private SortedDictionary<String, Picture> PathTree;

		private ClusterAnalyzer<Picture> PictureAnalyzer;

		/// <summary>
		/// Pictures whose tick is already taken in DateTree, listed per tick in arrival order.
		/// </summary>
		private SortedList<Int64, List<Picture>> DuplicatedList; 
		private SortedDictionary<String, Picture> DuplicatedPathTree;

		private Object SynchronizeLockToken = new Object();
		/// <summary>
		/// Reset at the start of each Synchronize and incremented by every Add and Remove; the
		/// progress event fires on every tenth file.
		/// </summary>
		private Int32 SynchronizeProccessingFileCount;
		
		public List<Picture> StaredPictureList;
		/// <summary>
		/// Set by any Add or Remove, including failed reads; Synchronize rebuilds the clusters only
		/// when it is set.
		/// </summary>
		private Boolean isUpdated;

		[field: NonSerialized]
		public event SynchronizeStatusEventHandler SynchronizeStatusNotified;
		[field: NonSerialized]
		public event EventHandler SynchronizeCompleted;
		[field: NonSerialized]
		public event EventHandler StarChanged;
		[field: NonSerialized]
		public event EventHandler AngleChanged;

		public PictureManager(String dirPath)
		{
			this.DateTree = new SortedDictionary<Int64, Picture>();
			this.PathTree = new SortedDictionary<String, Picture>();
			this.PictureAnalyzer = new ClusterAnalyzer<Picture>();
			this.DuplicatedList = new SortedList<Int64, List<Picture>>();
			this.DuplicatedPathTree = new SortedDictionary<String, Picture>();
			this.StaredPictureList = new List<Picture>();

			this.Watcher = new FileWatcher(this, dirPath, "*.jpg");
		}

		public String DirPath
		{
			get
			{
				return this.Watcher.DirPath;
			}
			set
			{
				// The new root is used on the next Synchronize, which then treats the folders
				// under the old root as deleted.
				if (!Directory.Exists(value))
				{
					throw new DirectoryNotFoundException("DirPath " + value + " doesn't exist.");
				}
				this.Watcher.DirPath = value;
			}
		}

		public void Synchronize()
		{
			this.Watcher.SetManager(this);
			if (this.Watcher != null)
			{
				lock (SynchronizeLockToken)
				{
					this.SynchronizeProccessingFileCount = 0;
					this.Watcher.Synchronize();

					/* i want to prevent double rebuild */
					if (this.isUpdated)
					{
						// A status event with a null file and IsBuildingClusters set to true
						// announces the rebuild before it runs.
						this.SynchronizeStatusNotified(this, new SynchronizeStatusEventArgs(null, this.SynchronizeProccessingFileCount, true));
						this.PictureAnalyzer.Build();
						this.isUpdated = false;
					}
					this.SynchronizeCompleted(this, new EventArgs());
				}
			}
		}

		public void Refresh()
		{
			this.SynchronizeCompleted(this, new EventArgs());
	}

		public void Add(FileInfo file)
		{
			Picture picture = null;
			try
			{
				MinExifData minExif = Util.ReadMinExif(file.FullName);
				// The EXIF date text ends in a NUL character, hence the trailing \0 in the
				// pattern; read or parse failures fall to the catch below.
				picture = new Picture(DateTime.ParseExact(minExif.DateTime, "yyyy:MM:dd HH:mm:ss\0", dtfi).Ticks,
					file.FullName,
					minExif.ImageWidth,
					minExif.ImageHeight,
					minExif.Angle);
				picture.StarChanged += new EventHandler(OnPictureStarChanged);
				picture.AngleChanged += new EventHandler(OnPictureAngleChanged);

				/* Pass the ThumbnailBitmap which is got from ReadMinExif */
				if (minExif.ThumbnailBitmap != null)
				{
					picture.RegistSmallThumbnail(minExif.ThumbnailBitmap);
				}
				if (picture == null)
				{
					throw new ArgumentException("Input jpeg file doesn't have exif information or failed to get it from the file.");
				}

				/* If the date is new */
				if (!this.DateTree.ContainsKey(picture.Time))
				{
					this.DateTree.Add(picture.Time, picture);
					this.PathTree.Add(picture.OriginalPath, picture);

					this.PictureAnalyzer.Add(picture.ClusterNode);
				}
				else
				{
					this.DuplicatedPathTree.Add(picture.OriginalPath, picture);
					if (this.DuplicatedList.ContainsKey(picture.Time))
					{
						this.DuplicatedList[picture.Time].Add(picture);
					}
					else
					{
						List<Picture> list = new List<Picture>();
						list.Add(picture);
						this.DuplicatedList.Add(picture.Time, list);
					}
				}
			}
			catch (Exception)
			{
				Console.WriteLine("Failed to register the file: " + file.FullName);
			}
			// Set even when registration failed, so a rebuild still follows.
			this.isUpdated = true;

			if ((++this.SynchronizeProccessingFileCount) % 10 == 0)
			{
				this.SynchronizeStatusNotified(this, new SynchronizeStatusEventArgs(file, this.SynchronizeProccessingFileCount, false));
			}
		}

		public void Remove(FileInfo file)
		{
			if (this.PathTree.ContainsKey(file.FullName))
			{
				Picture picture = this.PathTree[file.FullName];
				this.PathTree.Remove(picture.OriginalPath);
				this.DateTree.Remove(picture.Time);
				this.PictureAnalyzer.Remove(picture.ClusterNode);
				this.StaredPictureList.Remove(picture);

				// For example, if A is primary at tick T and B then C wait in DuplicatedList[T],
				// removing A promotes C, the last one, and leaves [B].
				if (this.DuplicatedList.ContainsKey(picture.Time))
				{
					/* if there are pictures that have the same time stamp with removed picture, find them from duplicatedList and pick one */
					Picture pullingUp = this.DuplicatedList[picture.Time].Last();
					this.DuplicatedList[picture.Time].RemoveAt(this.DuplicatedList[picture.Time].Count - 1);
					if (this.DuplicatedList[picture.Time].Count == 0)
					{
						this.DuplicatedList.Remove(picture.Time);
					}
					this.DuplicatedPathTree.Remove(pullingUp.OriginalPath);

					this.DateTree.Add(pullingUp.Time, pullingUp);
					this.PathTree.Add(pullingUp.OriginalPath, pullingUp);
					this.PictureAnalyzer.Add(pullingUp.ClusterNode);
				}
			}
			else if (this.DuplicatedPathTree.ContainsKey(file.FullName))
			{
				// A waiting duplicate leaves only the duplicate structures; DateTree and the
				// clusters are untouched.
				Picture duplicated = this.DuplicatedPathTree[file.FullName];
				this.DuplicatedPathTree.Remove(file.FullName);
				this.DuplicatedList[duplicated.Time].Remove(duplicated);
				if (this.DuplicatedList[duplicated.Time].Count == 0)
				{
					this.DuplicatedList.Remove(duplicated.Time);
				}
			}
			this.isUpdated = true;
			
			if ((++this.SynchronizeProccessingFileCount) % 10 == 0)
			{
				this.SynchronizeStatusNotified(this, new SynchronizeStatusEventArgs(file, this.SynchronizeProccessingFileCount, false));
			}
		}

		public List<Picture> Get(Int64 begin, Int64 end, int maxCount)
		{
			return this.PictureAnalyzer.Get(begin, end, maxCount);
		}

		/// <summary>
		/// When there is no exact match, BinarySearch returns the bitwise complement of the
		/// insertion point, which -x - 1 turns back into an index. begin is inclusive, and an exact
		/// hit at end is included by stepping past it. For example, stars at 10, 20 and 30 with
		/// begin 15 and end 30 give beginIndex 1 and endIndex 3, returning 20 and 30.
		/// </summary>
		public List<Picture> GetStaredPictures(Int64 begin, Int64 end)
		{
			List<Picture> list = new List<Picture>();
			int beginIndex = this.StaredPictureList.BinarySearch(new Picture(begin, null, 0, 0, ThumbnailAngle.THUMB_ANGLE_0));
			if (beginIndex < 0)
			{
				beginIndex = -beginIndex - 1;
			}

			int endIndex = this.StaredPictureList.BinarySearch(new Picture(end, null, 0, 0, ThumbnailAngle.THUMB_ANGLE_0));
			if (endIndex < 0)
			{
				endIndex = -endIndex - 1;
			}
			else
			{
				++endIndex;
			}

			for (int i = beginIndex; i < endIndex; ++i)
			{
				list.Add(this.StaredPictureList[i]);
			}

			return list;
		}

		public Picture GetNextPicture(Int64 time)
		{
			ClusterNode<Picture> node = this.PictureAnalyzer.GetNextLeaf(time);
			if (node != null)
			{
				return node.Value;
			}
			else
			{
				return null;
			}
		}

		public Picture GetPrevPicture(Int64 time)
		{
			ClusterNode<Picture> node = this.PictureAnalyzer.GetPrevLeaf(time);
			if (node != null)
			{
				return node.Value;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Walks the cluster tree from the root and drops nodes wholly before begin or after end,
		/// but keeps those that straddle either edge. A kept node whose key range is at most half
		/// the window becomes one block; otherwise both of its children are searched. For example,
		/// with begin 0 and end 1000, a node with range 800 is split and one with range 400 is
		/// kept. Blocks are reported by the times of their edge pictures.
		/// </summary>
		public List<DisplayBlock> GetDisplayBlocks(Int64 begin, Int64 end)
		{
			List<DisplayBlock> displayBlocks = new List<DisplayBlock>();
			Int64 maxKeyRange = (end - begin) / 2;

			List<ClusterNode<Picture>> blockList = new List<ClusterNode<Picture>>();
			ClusterNode<Picture> root = this.PictureAnalyzer.Root;
			if (root != null)
			{
				Stack<ClusterNode<Picture>> stack = new Stack<ClusterNode<Picture>>();
				stack.Push(root);
				while (stack.Count != 0)
				{
					ClusterNode<Picture> node = stack.Pop();

					/* prune by (begin, end), but keep the nodes lying across begin or end */
					Boolean acrossBegin = (node.LeftEdge.Key < begin && node.RightEdge.Key >= begin);
					Boolean acrossEnd = (node.LeftEdge.Key <= end && node.RightEdge.Key > end);
					if (!acrossBegin && !acrossEnd)
					{
						if (node.LeftEdge.Key < begin)
						{
							continue;
						}
						if (node.RightEdge.Key > end)
						{
							continue;
						}
					}

					if (node.KeyRange <= maxKeyRange)
					{
						blockList.Add(node);
					}
					else
					{
						stack.Push(node.LeftChild);
						stack.Push(node.RightChild);
					}
				}

				/* sort by picture time (not node's key time) */
				blockList.Sort();
				foreach (ClusterNode<Picture> node in blockList)
				{
					DisplayBlock block = new DisplayBlock(node.LeftEdge.Value.Time, node.RightEdge.Value.Time, node.ChildCount);
					displayBlocks.Add(block);
				}
			}
			return displayBlocks;
		}

		private void OnPictureStarChanged(Object sender, EventArgs args)
		{
			Picture picture = (Picture)sender;
			if (picture.IsStared)
			{
				this.StaredPictureList.Add(picture);
			}
			else
			{
				this.StaredPictureList.Remove(picture);
			}
			// Re-sorted by time after each change so that GetStaredPictures can binary search it.
			this.StaredPictureList.Sort(
				new Comparison<Picture>(Picture.TimeComparison));

			this.StarChanged(sender, new EventArgs());
		}

		private void OnPictureAngleChanged(Object sender, EventArgs args)
		{
			this.AngleChanged(sender, new EventArgs());
		}

		public int Count(long begin, long end)
		{
			return this.PictureAnalyzer.Count(begin, end);
		}
	}
}
