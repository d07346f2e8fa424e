/*
 * Holds the single program-wide set of menu, text, border and button-gradient colours. Setting
 * ColorSchemeType picks a base triple of background, text and border colour, and Set derives every
 * other colour from it. The private constructor runs this once with Blue, so every property is
 * filled before Instance is first read. The Normal button gradient is lightened from the
 * background, while the Selected and MouseOver gradients are fixed warm tones shared by all
 * schemes. Callers see new colours only when they read the properties again after a change.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI
{
    /// <summary>Colours of the active colour scheme (one instance for the program).</summary>
    public class ColorScheme
    {
        /// <summary>
        /// Created by the static initializer, so the one instance exists before any caller reaches
        /// Instance.
        /// </summary>
        private static readonly ColorScheme s_instance = new ColorScheme();
        private ColorSchemeType m_type;

        private ColorScheme()
        {
            // Goes through the property rather than m_type so that Set runs; otherwise every
            // colour would stay Color.Empty.
            ColorSchemeType = ColorSchemeType.Blue;
        }

        public static ColorScheme Instance { get { return s_instance; } }

        /// <summary>Where the middle colours of a button gradient sit (0..1).</summary>
        public float PaintRatio { get { return 0.4f; } }

        public Color MenuBackColor { get; private set; }
        public Color TextColor { get; private set; }
        public Color BorderColor { get; private set; }
        public Color ButtonNormalBegin { get; private set; }
        public Color ButtonNormalMiddleBegin { get; private set; }
        public Color ButtonNormalMiddleEnd { get; private set; }
        public Color ButtonNormalEnd { get; private set; }
        public Color ButtonSelectedBegin { get; private set; }
        public Color ButtonSelectedMiddleBegin { get; private set; }
        public Color ButtonSelectedMiddleEnd { get; private set; }
        public Color ButtonSelectedEnd { get; private set; }
        public Color ButtonMouseOverBegin { get; private set; }
        public Color ButtonMouseOverMiddleBegin { get; private set; }
        public Color ButtonMouseOverMiddleEnd { get; private set; }
        public Color ButtonMouseOverEnd { get; private set; }

        public ColorSchemeType ColorSchemeType
        {
            get { return m_type; }
            set
            {
                m_type = value;
                // User, and any value outside the enum, falls to the default branch and takes the
                // operating system's control colours.
                switch (value)
                {
                    case ColorSchemeType.Blue: Set(Color.FromArgb(191, 219, 255), Color.FromArgb(21, 66, 139), Color.FromArgb(101, 147, 207)); break;
                    case ColorSchemeType.Silver: Set(Color.FromArgb(208, 212, 221), Color.FromArgb(76, 83, 92), Color.FromArgb(164, 169, 176)); break;
                    case ColorSchemeType.Black: Set(Color.FromArgb(83, 83, 83), Color.White, Color.FromArgb(40, 40, 40)); break;
                    default: Set(SystemColors.Control, SystemColors.ControlText, SystemColors.ControlDark); break;
                }
            }
        }

        private void Set(Color back, Color text, Color border)
        {
            MenuBackColor = back;
            TextColor = text;
            BorderColor = border;
            // A higher factor gives a lighter colour, so the gradient starts lightest (0.8), dips
            // through 0.3 to the plain background and rises again to 0.5 at the end.
            ButtonNormalBegin = ControlPaint.Light(back, 0.8f);
            ButtonNormalMiddleBegin = ControlPaint.Light(back, 0.3f);
            ButtonNormalMiddleEnd = back;
            ButtonNormalEnd = ControlPaint.Light(back, 0.5f);
            // Selected and MouseOver colours do not depend on the scheme; every scheme sets the
            // same values.
            ButtonSelectedBegin = Color.FromArgb(255, 217, 170);
            ButtonSelectedMiddleBegin = Color.FromArgb(255, 187, 110);
            ButtonSelectedMiddleEnd = Color.FromArgb(255, 171, 63);
            ButtonSelectedEnd = Color.FromArgb(254, 225, 122);
            ButtonMouseOverBegin = Color.FromArgb(255, 254, 227);
            ButtonMouseOverMiddleBegin = Color.FromArgb(255, 231, 151);
            ButtonMouseOverMiddleEnd = Color.FromArgb(255, 215, 80);
            ButtonMouseOverEnd = Color.FromArgb(255, 231, 150);
        }
    }
}
