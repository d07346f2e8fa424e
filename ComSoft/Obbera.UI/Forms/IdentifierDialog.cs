/*
 * A modal dialog with one numeric field; its title and label come from rm, with English fallbacks
 * when the keys are missing, and after OK the caller reads Identifier.
 */
using System.Resources;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Asks for the identifier (phase number) under which the next values are saved.</summary>
    public class IdentifierDialog : DialogForm
    {
        /// <summary>
        /// The range 1 to 99, starting at 1, bounds every value Identifier can return.
        /// </summary>
        private readonly NumericUpDown m_number = new NumericUpDown { Minimum = 1, Maximum = 99, Value = 1 };

        public IdentifierDialog(ResourceManager rm) : base(GetText(rm, "Header.Identifier.Text", "Identifier"), 280, 90, true)
        {
            AddLabel(GetText(rm, "Label.Identifier.Text", "Identifier"), 10, 14, 150, 20);
            m_number.SetBounds(170, 10, 100, 22);
            Controls.Add(m_number);
        }

        public int Identifier { get { return (int)m_number.Value; } }
    }
}
