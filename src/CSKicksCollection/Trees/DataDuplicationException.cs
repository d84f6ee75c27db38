using System;

namespace CSKicksCollection.Trees
{
    /// <summary>
    /// Exception that is raised to indicate that a duplicate key
    /// was inserted into the tree.
    /// </summary>
    internal class DataDuplicationException : Exception
    {
        public DataDuplicationException() { }
    }
}
