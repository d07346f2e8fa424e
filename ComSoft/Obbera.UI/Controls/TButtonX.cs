/*
 * Fills a button from a ResourceManager under keys built as "Button." + key: its text, its tool
 * tip and an optional image. A tool tip text equal to its own key is treated as no tool tip. One
 * static ToolTip serves all instances, and Help and ToolTip read and write the same tip.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.UI.Controls
{
    /// <summary>Button whose text, tool tip and image come from the resources: "Button." + key + ".Text" / ".ToolTip" / ".Bitmap".</summary>
    public class TButtonX : Button
    {
        /// <summary>
        /// Shared by all buttons; the ToolTip keeps a separate text for each control.
        /// </summary>
        private static readonly ToolTip s_toolTip = new ToolTip();
        private string m_key;

        public TButtonX()
        {
            BackColor = SystemColors.Control;
            UseVisualStyleBackColor = true;
            Size = new Size(UIDefaults.ButtonWidth, UIDefaults.ButtonHeight);
        }

        public TButtonX(ResourceManager rm, string key) : this()
        {
            SetResource(rm, key);
        }

        public string Key
        {
            get { return m_key; }
        }

        public void SetResource(ResourceManager rm, string key)
        {
            m_key = key;
            Text = Localize.GetText(rm, "Button." + key + ".Text");
            string tip = Localize.GetText(rm, "Button." + key + ".ToolTip");
            // Text equal to the resource key is stored as an empty tool tip.
            ToolTip = tip == "Button." + key + ".ToolTip" ? string.Empty : tip;
            Bitmap bitmap = null;
            // A missing resource set is caught, and a missing or non-bitmap entry gives null; both
            // leave Image unchanged.
            try { bitmap = rm.GetObject("Button." + key + ".Bitmap") as Bitmap; }
            catch (MissingManifestResourceException) { }
            if (bitmap != null)
            {
                Image = bitmap;
                // With an image, the image sits on the left and the text on the right.
                ImageAlign = ContentAlignment.MiddleLeft;
                TextAlign = ContentAlignment.MiddleRight;
            }
        }

        /// <summary>Help text, shown as tool tip.</summary>
        public string Help
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }

        public string ToolTip
        {
            get { return s_toolTip.GetToolTip(this); }
            set { s_toolTip.SetToolTip(this, value); }
        }
    }
}
