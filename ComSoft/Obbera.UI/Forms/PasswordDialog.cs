/*
 * A modal dialog that keeps itself open until the entered text equals the given password or the
 * master password. All its texts are fixed English strings.
 */
using System;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Asks for the instrument's password; OK only with that password or the master password.</summary>
    public class PasswordDialog : DialogForm
    {
        private readonly TextBox m_text = new TextBox { UseSystemPasswordChar = true };
        private readonly string m_password;
        private readonly string m_master;

        public PasswordDialog(string password, string masterPassword) : base("Password", 300, 90, true)
        {
            m_password = password;
            m_master = masterPassword;
            AddLabel("Password", 10, 14, 100, 20);
            m_text.SetBounds(110, 10, 180, 22);
            Controls.Add(m_text);
            m_buttonOK.Click += OnOK;
        }

        private void OnOK(object sender, EventArgs e)
        {
            // string != is an exact, case-sensitive comparison, so the entry must match one of the
            // two strings character for character.
            if (m_text.Text != m_password && m_text.Text != m_master)
            {
                MessageBox.Show(this, "The password is wrong.", Text);
                m_text.SelectAll();
                // The OK button has already set the form's DialogResult to OK before Click runs;
                // resetting it to None here keeps the form open so the user can try again.
                DialogResult = DialogResult.None;
            }
        }
    }
}
