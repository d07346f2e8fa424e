/*
 * Holds one task's system id, start and end time, employee and description; the constructor fills
 * all of these except the description, which starts empty.
 */
using System;

namespace Obbera.UI.Scheduling
{
    /// <summary>One employee's task on a system for the scheduler.</summary>
    public class TTaskItem
    {
        public string SystemID;
        public DateTime StartTime;
        public DateTime EndTime;
        public string Employee;
        public string Description = string.Empty;

        public TTaskItem(string systemID, DateTime start, DateTime end, string employee)
        {
            SystemID = systemID;
            StartTime = start;
            EndTime = end;
            Employee = employee;
        }
    }
}
