/*
 * A list of tasks whose Add overload builds a task from its parts, appends it and returns it, so
 * the caller can then set Description.
 */
using System;
using System.Collections.Generic;

namespace Obbera.UI.Scheduling
{
    /// <summary>The scheduler's task items.</summary>
    public class TTaskItems : List<TTaskItem>
    {
        public TTaskItem Add(string systemID, DateTime start, DateTime end, string employee)
        {
            TTaskItem item = new TTaskItem(systemID, start, end, employee);
            Add(item);
            return item;
        }
    }
}
