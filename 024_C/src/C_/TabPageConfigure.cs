using System;
using System.Windows.Forms;
using System.Resources;

using SydaTia;

namespace Obbera.Modul.Service
{
#if WINFORMS_TABPAGECONFIGURE // left out: ServiceModul/TabPageConfigure.cs (UltraTab) is the one built
	abstract class TabPageConfigure
	{
		public String Text;
		public TabPage TabPage;
		public bool Visible;

		public event EventHandler Dirty;

		public void OnDirty()
		{
			if (Dirty != null)
			{
				Dirty(this, null);
			}
		}

		public abstract void Init();
		public abstract ApplyResult Apply();
	}
#endif

	enum ApplyResult
	{
		Failed = 0,		// Übernahme nicht erfolgt, da noch fehlende Eingaben vorhanden waren
		OK = 1,			// Daten sind alle übernommen worden
		RestartRequired = 2,	// restart required
	}
}
