/*
 * Serializable wrapper that holds a single long Time value.
 */
using System;

namespace Phistory
{
    [Serializable()]
    public class TimeOwner
    {
        public long Time { get; set; }
    }
}
