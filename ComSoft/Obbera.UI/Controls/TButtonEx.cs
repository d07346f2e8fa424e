/*
 * Sets a button's back colour, and for two schemes its height, from the chosen scheme: red, green,
 * the current ColorScheme menu background, or the standard control colour. Only Normal keeps
 * visual-style drawing, so the other schemes show their BackColor.
 */
using System.Drawing;
using System.Resources;

namespace Obbera.UI.Controls
{
    /// <summary>TButtonX in a colour scheme (start/stop/save buttons); Big schemes are twice as high.</summary>
    public class TButtonEx : TButtonX
    {
        public enum Schemes
        {
            Normal, Red, Green, Big, BigRed, Start1, Save2, Stop, OfficeBlue, SchemeB, RightArrow, Red19, Green19, FullCornerButton,
        }

        private Schemes m_scheme;

        public TButtonEx(ResourceManager rm, string key, Schemes scheme) : base(rm, key)
        {
            Scheme = scheme;
        }

        public Schemes Scheme
        {
            get { return m_scheme; }
            set
            {
                m_scheme = value;
                UseVisualStyleBackColor = value == Schemes.Normal;
                switch (value)
                {
                    case Schemes.Red: case Schemes.BigRed: case Schemes.Stop: case Schemes.Red19: BackColor = Color.FromArgb(230, 90, 80); break;
                    case Schemes.Green: case Schemes.Start1: case Schemes.Green19: BackColor = Color.FromArgb(110, 200, 100); break;
                    // The scheme colour is read at the time Scheme is set; a later ColorScheme
                    // change does not recolour the button.
                    case Schemes.Save2: case Schemes.OfficeBlue: case Schemes.SchemeB: BackColor = ColorScheme.Instance.MenuBackColor; break;
                    default: BackColor = SystemColors.Control; break;
                }
                // Height is only raised here; switching from Big to another scheme keeps the
                // double height.
                if (value == Schemes.Big || value == Schemes.BigRed)
                    Height = 2 * UIDefaults.ButtonHeight;
            }
        }
    }
}
