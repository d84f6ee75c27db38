/*
 * Runs rendering jobs on new threads with at most one job waiting. Enqueue starts a job when none
 * is running, or else replaces any waiting job. Each job must call EndCallback when it finishes,
 * which starts the waiting job.
 */
using System.Threading;

namespace Phistory
{
	class RenderingThreadPool
	{
		static ThreadStart waiting = null;
		static object lockObj = new object();
		static int runnningCount = 0;

		public static void Enqueue(ThreadStart ts)
		{
			lock (lockObj)
			{
				if (runnningCount == 0)
				{
					Start(ts);
				}
				else
				{
					waiting = ts;
				}
			}
		}

		public static void EndCallback()
		{
			lock (lockObj)
			{
				--runnningCount;
				if (waiting != null)
				{
					Start(waiting);
					waiting = null;
				}
			}
		}

		private static void Start(ThreadStart ts)
		{
			lock (lockObj)
			{
				++runnningCount;
				Thread thread = new Thread(ts);
				thread.Priority = ThreadPriority.Normal;
				thread.Start();
			}
		}
	}
}
