/*
 * Serves as the abstract base for the heating check tabs. It adds virtual hooks with empty bodies
 * for setup, saving, actions and IDs to a tab, plus StateChanged and Back events that subclasses
 * raise through OnStateChanged and OnBack. Subclasses override only what they need. State reports
 * OK unless it is overridden.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using DalmeRex;
using SydaTia;

namespace Obbera.Modul.HeatingSystem
{
    abstract class TabPageHeatingcheck : UltraTab
    {
        public virtual void Init() { }

        public virtual void SaveConfig() { }

        public virtual void SetAction(HeatingcheckAction action) { }

        public virtual string SystemID
        {
            get { return string.Empty; }
            // The setter ignores the value, so a subclass that does not override it keeps no ID.
            set { }
        }
        
        public virtual string SystemDataID
        {
            get { return string.Empty; }
            set { }
        }

        #region events
        public event EventHandler StateChanged;

        protected virtual void OnStateChanged()
        {
            // Checks for subscribers first, because invoking an event with no handlers would throw
            // on null.
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        public event EventHandler Back;

        protected virtual void OnBack()
        {
            if (Back != null)
                Back(this, EventArgs.Empty);
        }
        #endregion

        #region state
        public virtual HeatingcheckState State
        {
            get { return HeatingcheckState.OK; }
        }

        public virtual void SetState(HeatingcheckState state)
        {
        }
        #endregion
    }
}
