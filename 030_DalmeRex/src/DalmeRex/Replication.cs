using System;
using System.Security;

namespace DalmeRex
{
	/// <summary>
	/// Summary description for Replication.
	/// </summary>
	public class Replication
	{
		// -------------------------------------------------------------------------
		// Create UID
		// -------------------------------------------------------------------------
     
		public static string NextReplikID()
		{
			// Random, not derived from any data. Always 32 lowercase hex digits without hyphens.
			return Guid.NewGuid().ToString( "N" );
		}
	}
}
