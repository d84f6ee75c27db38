/*
 * Exception type that carries no message or data of its own.
 */
using System;

namespace Phistory
{
	class PointUndefinableException : Exception
	{
		public PointUndefinableException()
		{
			
		}
	}
}
