/*
 * Contract for adding or removing whatever an implementation keeps per file.
 */
using System.IO;

namespace Phistory
{
    interface IObjectManager
    {
        void Add(FileInfo file);
        void Remove(FileInfo file);
    }
}
