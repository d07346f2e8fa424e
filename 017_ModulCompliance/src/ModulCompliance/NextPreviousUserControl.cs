/*
 * Builds a fixed-width guide panel with a header label above Previous, Next and Close buttons
 * stacked in one column. Each button click is re-raised as this control's own event, with the
 * control as sender. Only the Previous button's enabled state can be changed from outside.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Measurement guide panel beside a compliance modul: the testing method and the buttons Previous, Next and Close
    /// </summary>
    internal class NextPreviousUserControl : UserControl
    {
        private readonly TButtonX _buttonPrevious;
        private readonly TButtonX _buttonNext;

        public event EventHandler NextButtonClicked;
        public event EventHandler PreviousButtonClicked;
        public event EventHandler CloseButtonClicked;

        public NextPreviousUserControl(ResourceManager rm, string header)
        {
            // Width is set first because the children derive their sizes from it. Each button is
            // 140 - 10 = 130 pixels wide, and the label wraps at 130.
            Width = 140;
            // WrapContents false keeps all four controls in a single top-down column.
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            var label = new TLabel { Text = header, MaximumSize = new Size(Width - 10, 0), Margin = new Padding(3, 3, 3, 12) };
            _buttonPrevious = new TButtonX(rm, "Previous") { Width = Width - 10 };
            _buttonNext = new TButtonX(rm, "Next") { Width = Width - 10 };
            var buttonClose = new TButtonX(rm, "Close") { Width = Width - 10 };
            // Each event is raised only when a handler is attached, and the sender passed on is
            // this control, not the button.
            _buttonPrevious.Click += (sender, e) => { if (PreviousButtonClicked != null) PreviousButtonClicked(this, e); };
            _buttonNext.Click += (sender, e) => { if (NextButtonClicked != null) NextButtonClicked(this, e); };
            buttonClose.Click += (sender, e) => { if (CloseButtonClicked != null) CloseButtonClicked(this, e); };
            layout.Controls.AddRange(new Control[] { label, _buttonPrevious, _buttonNext, buttonClose });
            Controls.Add(layout);
        }

        public bool PreviousButtonEnabled
        {
            get { return _buttonPrevious.Enabled; }
            set { _buttonPrevious.Enabled = value; }
        }
    }
}
