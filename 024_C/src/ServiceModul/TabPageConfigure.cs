/*
 * Abstract base for configuration tabs: Init builds controls, OnDirty raises Dirty, and Apply
 * returns OK by default.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;

using DalmeRex;

namespace Obbera.Modul.Service
{
	abstract class TabPageConfigure : UltraTab
	{
		public abstract void Init();

		public virtual event EventHandler Dirty;

		protected virtual void OnDirty()
		{
			if (Dirty != null)
			{
				Dirty(this, EventArgs.Empty);
			}
		}

		public virtual ApplyResult Apply()
		{
			return ApplyResult.OK;
		}
	}
}
