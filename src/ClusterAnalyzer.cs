/*
 * Keeps keyed leaves in a binary cluster tree and answers range queries, returning values in
 * importance order. The first Add or Remove after a Build copies the leaf list, and later edits go
 * to that pending copy. The query methods see no change until Build sorts the copy, merges
 * neighbouring clusters into a new tree, ranks the leaves and swaps the result in. The queries
 * binary-search Leafs and climb through Parent links set as nodes merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phistory
{
    [Serializable]
    class ClusterAnalyzer<T>
    {
        public ClusterNode<T> Root { get; set; }
        public List<ClusterNode<T>> Leafs;
        /// <summary>
        /// Pending leaf list, or null when nothing has changed since the last Build.
        /// </summary>
        public List<ClusterNode<T>> NewLeafs;

        public ClusterAnalyzer()
        {
            Leafs = new List<ClusterNode<T>>();
        }

        public void Build()
        {
            if (NewLeafs == null)
                return;

            NewLeafs.Sort(ClusterNode<T>.KeyComparison);

            foreach (ClusterNode<T> node in NewLeafs)
            {
                // Stale parent links would make Head walk into the previous tree, so every leaf
                // starts again as its own one-leaf cluster.
                node.Parent = null;
            }

            ClusterNode<T> newRoot = null;

            if (NewLeafs.Count > 0)
            {

                ClusterNode<T> left = NewLeafs.First();
                // Greedy merging over the row of cluster heads. Left, middle and right are
                // adjacent heads; each is found from the previous cluster's rightmost leaf by
                // taking the next leaf's head. The loop stops when one cluster holds every leaf.
                // With a single leaf it never runs, and that leaf becomes the root.
                while (left.ChildCount != NewLeafs.Count)
                {
                    if (left.RightEdge == NewLeafs.Last())
                    {
                        left = NewLeafs.First().Head;
                        continue;
                    }

                    ClusterNode<T> middle = NewLeafs[NewLeafs.BinarySearch(left.RightEdge) + 1].Head;
                    // When middle is the last cluster, the two merge without a comparison and the
                    // scan restarts.
                    if (middle.RightEdge == NewLeafs.Last())
                    {
                        new ClusterNode<T>(left, middle);
                        left = NewLeafs.First().Head;
                        continue;
                    }
                    ClusterNode<T> right = NewLeafs[NewLeafs.BinarySearch(middle.RightEdge) + 1].Head;

                    long leftToMiddle = left.DistanceTo(middle);
                    long middleToRight = middle.DistanceTo(right);

                    // A pair merges only if it is closer than the next pair; on a tie the scan
                    // moves right. Example: keys 10, 12 and 30 give distances 2 and 18, so 10 and
                    // 12 merge into a node with key 11.
                    if (leftToMiddle < middleToRight)
                    {
                        new ClusterNode<T>(left, middle);
                        // After a merge the scan steps back up to two clusters, so neighbours
                        // whose nearest partner changed are compared again.
                        if (left.LeftEdge == NewLeafs.First())
                        {
                            left = left.Head;
                        }
                        else
                        {
                            ClusterNode<T> prevHead = NewLeafs[NewLeafs.BinarySearch(left.LeftEdge) - 1].Head;
                            if (prevHead.LeftEdge == NewLeafs.First())
                            {
                                left = prevHead;
                            }
                            else
                            {
                                left = NewLeafs[NewLeafs.BinarySearch(prevHead.LeftEdge) - 1].Head;
                            }
                        }
                    }
                    else
                    {
                        left = middle;
                    }
                }
                newRoot = left;

                // The enumerator yields only leaves, so each leaf gets its rank, with 0 for the
                // most important.
                int priority = 0;
                for (ImportantNodeEnumerator<T> ne = newRoot.GetImportantNodeEnumerator(); ne.MoveNext(); )
                {
                    ne.Current.Priority = priority;
                    priority++;
                }
            }

            // Root, Leafs and NewLeafs are replaced together while holding the lock on this
            // instance.
            lock (this)
            {
                this.Root = newRoot;
                Leafs = NewLeafs;
                NewLeafs = null;
            }
        }

        public void Add(ClusterNode<T> node)
        {
            if (NewLeafs == null)
            {
                NewLeafs = new List<ClusterNode<T>>(Leafs);
            }
            NewLeafs.Add(node);
        }

        public void Remove(ClusterNode<T> node)
        {
            if (NewLeafs == null)
            {
                NewLeafs = new List<ClusterNode<T>>(Leafs);
            }
 
            // List.Remove matches with ClusterNode.Equals, so a leaf argument removes the first
            // pending leaf with the same key.
            NewLeafs.Remove(node);
        }

        public List<T> Get(long begin, long end, int maxCount)
        {
            List<T> result = new List<T>();

            ClusterNode<T> node = GetOverallNode(begin, end);

            if (node == null) return result;

            int count = 0;
            // Walks the leaves of the smallest node covering the range in importance order and
            // keeps those with keys in [begin, end]. At most 500 are examined, so fewer than
            // maxCount values may return.
            for (ImportantNodeEnumerator<T> ne = node.GetImportantNodeEnumerator();
                 ne.MoveNext() && count < 500;
                 count++)
            {
                if (begin <= ne.Current.Key && ne.Current.Key <= end)
                {
                    result.Add(ne.Current.Value);
                    if (result.Count == maxCount)
                    {
                        return result;
                    }
                }
            }
            
            return result;
        }

        public List<T> Get(ClusterNode<T> node, int maxCount)
        {

            List<T> result = new List<T>();
            ImportantNodeEnumerator<T> ne = node.GetImportantNodeEnumerator();
            while (ne.MoveNext() && result.Count != maxCount)
            {
                result.Add(ne.Current.Value);
            }
            return result;
        }

        public ClusterNode<T> GetNextLeaf(long key)
        {
            ClusterNode<T> node = null;

            int nodeInd = Leafs.BinarySearch(new ClusterNode<T>(key, default(T)));

            if (nodeInd < 0)
            {
                // BinarySearch returns the complement of the insertion index, and -n-1 recovers
                // it: the first larger key. An exact hit takes the next index. Example: keys 10,
                // 20, 30 and key 15 give -2, then 1, leaf 20.
                nodeInd = -nodeInd - 1;
            }
            else
            {
                nodeInd++;
            }

            if (nodeInd < Leafs.Count)
            {
                node = Leafs[nodeInd];
            }

            return node;
        }

        public ClusterNode<T> GetPrevLeaf(long key)
        {
            ClusterNode<T> node = null;

            int nodeInd = Leafs.BinarySearch(new ClusterNode<T>(key, default(T)));

            if (nodeInd < 0)
            {
                // -n-2 is the insertion index minus one, the last smaller key. Example: keys 10,
                // 20, 30 and key 15 give 0, leaf 10; key 10 gives -1 and null.
                nodeInd = -nodeInd - 2;
            }
            else
            {
                nodeInd--;
            }

            if (nodeInd >= 0)
            {
                node = Leafs[nodeInd];
            }
            return node;
        }

        public ClusterNode<T> GetOverallNode(long begin, long end)
        {
            ClusterNode<T> leftSeed;
            int beginind = Leafs.BinarySearch(new ClusterNode<T>(begin, default(T)));

            if (beginind < 0)
            {
                // leftSeed is the first leaf with key >= begin, and rightSeed the last leaf with
                // key <= end.
                beginind = -beginind - 1;
            }

            if (beginind == Leafs.Count)
            {
                leftSeed = null;
            }
            else
            {
                leftSeed = Leafs[beginind];
            }

            ClusterNode<T> rightSeed;
            int endind = Leafs.BinarySearch(new ClusterNode<T>(end, default(T)));

            if (endind < 0)
            {
                endind = -endind - 2;
            }

            if (endind < 0)
            {
                rightSeed = null;
            }
            else
            {
                rightSeed = Leafs[endind];
            }

            if (leftSeed == null || rightSeed == null)
            {
                return null;
            }

            // Get overall node here.
            ClusterNode<T> node = leftSeed;
            // Climbs to the smallest ancestor of leftSeed whose rightmost leaf reaches rightSeed.
            while (node.RightEdge.Key < rightSeed.Key)
            {
                node = node.Parent;
            }

            return node;
        }

        public int Count(long begin, long end)
        {
            int leftIndex = Leafs.BinarySearch(new ClusterNode<T>(begin, default(T)));

            if (leftIndex < 0)
            {
                leftIndex = -leftIndex - 1;
            }

            int rightIndex = Leafs.BinarySearch(new ClusterNode<T>(end, default(T)));

            if (rightIndex < 0)
            {
                rightIndex = -rightIndex - 1;
            }
            else
            {
                rightIndex++;
            }

            // Counts leaves with begin <= key <= end. Example: keys 10, 20, 30 with begin 10 and
            // end 20 give indexes 0 and 2, so the count is 2.
            return rightIndex - leftIndex;
        }
    }
}
