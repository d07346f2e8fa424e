/*
 * Plain struct grouping one phase's settings with its start time and a running count. It has no
 * behavior, so callers set and read every field directly.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

using Obbera;

namespace Obbera.Modul.Measurement
{
	internal struct OnlineLoggerPhase
	{
		public string					Description;
		public int						Duration;
		public int						MaxCount;
		public int						Phase;
		public int						Cycle;
		public string					Channel;
		public int						Condition;
		public float					Limit;
		public DateTime					PhaseStarted;
		public int						ActualCount;
	}
}
