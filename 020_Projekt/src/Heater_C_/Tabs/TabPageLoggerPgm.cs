/*
 * Abstract base for logger-program tab pages. Subclasses implement Init, may override
 * SetMeasureType and Apply, and call OnDirty to notify listeners of edits.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Instrument
{
    internal abstract class TabPageLoggerPgm : Infragistics.Win.UltraWinTabControl.UltraTab
    {
        public abstract void Init();
        public virtual event EventHandler Dirty;

        public virtual void SetMeasureType(string strMeasureType)
        {
            
        }

        protected virtual void OnDirty()
        {
            // With no subscribers the event is not raised and nothing happens.
            if (Dirty != null)
            {
                Dirty(this, EventArgs.Empty);
            }
        }

        public virtual bool Apply()
        {
            // By default this reports success.
            return true;            
        }

    }
}
