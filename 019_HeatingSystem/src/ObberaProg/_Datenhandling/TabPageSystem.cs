using String = System.String;
using Int32 = System.Int32;
using FloatList = System.Collections.Generic.List<float>;
using IntList = System.Collections.Generic.List<int>;
using LongList = System.Collections.Generic.List<long>;
using StringList = System.Collections.Generic.List<string>;
namespace Obbera.Modul.HeatingSystem
{
  using System;
  using System.Collections.Generic;

  using Infragistics.Win.UltraWinTabControl;
  using SydaTia;
  using DalmeRex;
  using ElnoRex;
  using Obbera.UI.Controls;

  /// <summary>
  /// Class tab page system.
  /// </summary>
  internal abstract class TabPageSystem : UltraTab
  {
    /// <summary>
    /// The values changed event.
    /// </summary>
    public virtual event EventHandler ValuesChanged = null;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public virtual void Init()
    {
    }

    /// <summary>
    /// Called when [values changed].
    /// </summary>
    protected virtual void OnValuesChanged()
    {
      // Raises the event with this page as sender; it does nothing without subscribers.
      if (this.ValuesChanged != null)
        ValuesChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Applies the specified STR system ID.
    /// </summary>
    /// <param name="strSystemID">The STR system ID.</param>
    /// <returns></returns>
    public virtual bool Apply(string strSystemID)
    {
      // The base page has nothing to save, so it always reports success. Derived pages return
      // false when their input fails validation.
      return true;
    }

    /// <summary>
    /// Fills the entry mask.
    /// </summary>
    /// <param name="fields">The fields.</param>
    public virtual void FillEntryMask(FieldList fields)
    {
    }
  }
}
