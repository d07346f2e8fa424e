/*
 * Abstract base of the 330 configuration tabs: subclasses implement Init and may override Device,
 * Connected and Apply, whose defaults return null, ignore the value and report success;
 * OnValuesChanged raises ValuesChanged.
 */
using System;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ElnoRex.Obbera330General;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// base of the configuration pages of the 330 family
	/// </summary>
	internal abstract class TabPageConfig : UltraTab
	{
		public abstract void Init();

		public virtual Obbera330General Device { get { return null; } set { } }

		public virtual bool Connected { set { } }

		public virtual event EventHandler ValuesChanged;

		protected virtual void OnValuesChanged()
		{
			if (ValuesChanged != null)
				ValuesChanged(this, EventArgs.Empty);
		}

		public virtual bool Apply()
		{
			return true;
		}

		// asks for the device password (if one is set) before settings are written
		protected bool CheckForPassword(ResourceManager rm)
		{
			string password = Device.Password;
			// Without a password there is no prompt; otherwise the entry, at most 8 characters,
			// must equal it exactly, else message 21026 is shown and false returned.
			if (password.Length == 0)
				return true;
			SimpleEntry dialog = new SimpleEntry();
			dialog.TextLabel = Localize.GetText(rm, "Label.PasswordRequired.Text");
			dialog.IsPassword = true;
			dialog.MaxLength = 8;
			dialog.ShowDialog();
			if (dialog.TextEntry != password)
			{
				Error.showError(rm, 21026);
				return false;
			}
			return true;
		}
	}
}
