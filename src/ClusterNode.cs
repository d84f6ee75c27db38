/*
 * A node of a binary cluster tree over long keys. Leaves carry a key and a value. Each inner node
 * joins two clusters and keeps a mean key weighted by leaf count, the key gap between its children
 * as Depth, and Parent links upward. Navigation properties walk down to edge leaves or up to the
 * head. ImportantNodeEnumerator lists a subtree's leaves, most important first, then splits nodes
 * in decreasing Depth.
 */
using System;
using System.Collections.Generic;

namespace Phistory
{
    [Serializable]
    public class ClusterNode<T> : IComparable<ClusterNode<T>>
    {
        public long Key { get; set; } // The representative value of the node
        public long Depth { get; set; }
        /// <summary>
        /// Rank set by ClusterAnalyzer.Build; a lower value means more important.
        /// </summary>
        public int Priority { get; set; }
        public T Value { get; set; }

        public ClusterNode(ClusterNode<T> a, ClusterNode<T> b)
        {

            // The children's keys are weighted by leaf count and truncated by integer division.
            // Example: a leaf at 10 joined with a two-leaf cluster at 40 gives (10 + 80) / 3 = 30.
            this.Key = (a.Key * a.ChildCount + b.Key * b.ChildCount) / (a.ChildCount + b.ChildCount);
            // The lower key becomes LeftChild; on equal keys b goes left.
            if (a.Key < b.Key)
            {
                LeftChild = a;
                RightChild = b;
                this.Depth = b.Key - a.Key;
            }
            else
            {
                LeftChild = b;
                RightChild = a;
                this.Depth = a.Key - b.Key;
            }

            // ChildCount counts leaves, not direct children. A leaf has 1, so every inner node has
            // at least 2.
            ChildCount = LeftChild.ChildCount + RightChild.ChildCount;

            // Setting both parents makes this node the new head of each merged cluster.
            a.Parent = this;
            b.Parent = this;
        }

        public ClusterNode(long key, T value)
        {
            this.Key = key;
            this.Value = value;
            this.Parent = null;
            this.LeftChild = null;
            this.RightChild = null;
            this.ChildCount = 1;
        }

        public ClusterNode<T> LeftChild { get; set; }
        public ClusterNode<T> RightChild { get; set; }
        public ClusterNode<T> Parent { get; set; }

        public int ChildCount { get; set; }

        public long DistanceBetweenChilds
        {
            get
            {
                if (LeftChild == null)
                    return 0;
                return LeftChild.DistanceTo(RightChild);
            }
        }


        public ClusterNode<T> LargerChild
        {
            get
            {
                // Sizes are leaf counts. On a tie, LargerChild is the left child and SmallerChild
                // is the right one. On a leaf, the null children throw.
                if (LeftChild.ChildCount >= RightChild.ChildCount)
                    return LeftChild;
                return RightChild;
            }
        }

        public ClusterNode<T> SmallerChild
        {
            get
            {
                if (LeftChild.ChildCount >= RightChild.ChildCount)
                    return RightChild;
                return LeftChild;
            }
        }

        public ClusterNode<T> LeftEdge
        {
            get
            {
                if (IsLeaf)
                    return this;
                return LeftChild.LeftEdge;
            }
        }

        public ClusterNode<T> AnotherBrother
        {
            get
            {
                if (Parent == null)
                    return null;
                if (Parent.LeftChild == this)
                    return Parent.RightChild;
                else
                    return Parent.LeftChild;
            }
        }

        public ClusterNode<T> RightEdge
        {
            get
            {
                if (IsLeaf)
                    return this;
                return RightChild.RightEdge;
            }
        }

        public long KeyRange
        {
            get
            {
                if (IsLeaf)
                    return 0;
                return RightEdge.Key - LeftEdge.Key;
            }
        }

        public long DistanceTo(ClusterNode<T> other)
        {
            long v = this.Key - other.Key;
            if (v < 0) return -v;
            return v;
        }

        /// <summary>
        /// Computes the same absolute key difference as DistanceTo.
        /// </summary>
        public long ConbinedDistanceTo(ClusterNode<T> other)
        {
            long v = this.Key - other.Key;
            if (v < 0) return -v;
            return v;
        }

        public bool HasInside(long key)
        {
            if (this.LeftEdge.Key <= key && key <= this.RightEdge.Key)
                return true;
            return false;
        }

        // Leaf check
        public bool IsLeaf
        {
            get { return ChildCount == 1; }
        }

        public bool IsHead
        {
            get
            {
                if (Parent == null)
                    return true;
                return false;
            }
        }

        public ClusterNode<T> Head
        {
            get
            {
                if (IsHead)
                    return this;
                return Parent.Head;
            }
        }

        public bool IsLeft()
        {
            // A root has no side, so the call throws.
            if (Parent == null)
                throw new Exception("This node doesn't have a parent");
            if (this == Parent.LeftChild)
                return true;
            return false;
        }

        public int CompareTo(ClusterNode<T> other)
        {
            // Orders by Key only, so List.Sort and BinarySearch treat nodes with equal keys as
            // equal.
            long v = this.Key - other.Key;
            if (v < 0) return -1;
            if (v > 0) return 1;
            return 0;
        }

        public static int KeyComparison(ClusterNode<T> a, ClusterNode<T> b)
        {
            return a.CompareTo(b);
        }

        public static int DepthComparison(ClusterNode<T> a, ClusterNode<T> b)
        {
            // Ascending by Depth; the enumerator relies on this to keep the widest split at the
            // end of its list.
            long v = a.Depth - b.Depth;
            if (v < 0) return -1;
            if (v > 0) return 1;
            return 0;
        }

        public override bool Equals(object obj)
        {
            //guard
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            ClusterNode<T> node = (ClusterNode<T>)obj;

            if (Key != node.Key)
                return false;

            // A leaf equals only a leaf, so a leaf's missing children are never compared.
            if (this.IsLeaf || node.IsLeaf)
                return this.IsLeaf && node.IsLeaf;
            // Both nodes are inner nodes here, so equality recurses and compares the whole shape
            // and every key of both subtrees.
            return LeftChild.Equals(node.LeftChild) && RightChild.Equals(node.RightChild);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Follows the child with more leaves, or the left child on a tie, down to a leaf that
        /// stands for the whole cluster.
        /// </summary>
        public ClusterNode<T> getMostImportantNode()
        {
            if (IsLeaf)
            {
                return this;
            }
            else
            {
                ClusterNode<T> left = this.LeftChild;
                ClusterNode<T> right = this.RightChild;

                if (left.ChildCount < right.ChildCount)
                {
                    return right.getMostImportantNode();
                }
                else
                {
                    return left.getMostImportantNode();
                }
            }
        }

        public ImportantNodeEnumerator<T> GetImportantNodeEnumerator()
        {
            return new ImportantNodeEnumerator<T>(this);
        }
    }

    /// <summary>
    /// Yields every leaf of a subtree exactly once. The first call yields the most important leaf.
    /// Each later call takes the candidate with the largest Depth and yields its smaller child's
    /// most important leaf. Every candidate's own most important leaf is already out: the larger
    /// child shares its parent's, and the smaller child's was just yielded.
    /// </summary>
    public class ImportantNodeEnumerator<T>
    {
        private ClusterNode<T> root;
        // value of condidate is topnode in the child.
        private List<ClusterNode<T>> condidates = null;
        private ClusterNode<T> current;

        public ImportantNodeEnumerator(ClusterNode<T> root)
        {
            this.root = root;
        }

        public ClusterNode<T> Current
        {
            get
            {
                return current;
            }
        }

        public void Dispose()
        {
            this.root = null;
            this.condidates = null;
            this.current = null;
        }

        public bool MoveNext()
        {
            if (condidates == null)
            {
                // A null list marks the first call. A leaf root yields itself once, and the next
                // call returns false.
                this.current = root.getMostImportantNode();

                condidates = new List<ClusterNode<T>>();
                //initailize.. find global maximum node.

                if (!root.IsLeaf)
                {
                    condidates.Add(root);
                }
                return true;
            }
            else
            {
                if (condidates.Count == 0)
                {
                    return false;
                }

                // work
                ClusterNode<T> maxNode = condidates[condidates.Count - 1];
                // The last candidate has the largest Depth, and its smaller child holds the only
                // leaf this split newly exposes.
                current = maxNode.SmallerChild.getMostImportantNode();
                condidates.RemoveAt(condidates.Count - 1);

                bool isAdded = false;

                if (!maxNode.LeftChild.IsLeaf)
                {
                    condidates.Add(maxNode.LeftChild);
                    isAdded = true;
                }

                if (!maxNode.RightChild.IsLeaf)
                {
                    condidates.Add(maxNode.RightChild);
                    isAdded = true;
                }

                // Removing the last entry keeps the order, so a sort is needed only after adding.
                if (isAdded)
                {
                    condidates.Sort(ClusterNode<T>.DepthComparison);
                }

                return true;
            }
        }

        public void Reset()
        {
            this.current = null;
        }
    }
}
