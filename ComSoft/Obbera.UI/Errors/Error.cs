// Error texts: Error.show*(rm, number) reads the resource key "Error." + number (e.g. "Error.31024") from the caller's ResourceManager.
using System;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.UI.Errors
{
    /// <summary>Message boxes whose texts come from the caller's resources.</summary>
    public static class Error
    {
        /// <summary>
        /// Builds the key "Error." + number and returns whatever Localize.GetText gives for it. For
        /// example, Types.Save (1030) reads "Error.1030".
        /// </summary>
        public static string GetText(ResourceManager rm, int number)
        {
            return Localize.GetText(rm, "Error." + number.ToString());
        }

        /// <summary>
        /// Every "#" in the message is replaced with text. Without a "#", text is appended on a new
        /// line. Example: "File # not found" with "a.txt" gives "File a.txt not found".
        /// </summary>
        private static string GetText(ResourceManager rm, int number, string text)
        {
            string message = GetText(rm, number);
            return message.Contains("#") ? message.Replace("#", text) : message + Environment.NewLine + text;
        }

        /// <summary>
        /// A null owner shows the box without a parent window; otherwise the box is owned by the
        /// form that contains owner. The caption is always Application.ProductName.
        /// </summary>
        private static DialogResult Show(Control owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            IWin32Window window = owner == null ? null : owner.FindForm();
            return MessageBox.Show(window, text, Application.ProductName, buttons, icon);
        }

        /// <summary>
        /// Each overload without an owner passes null, so the box has no parent window.
        /// </summary>
        public static void showError(ResourceManager rm, int number) { showError(null, rm, number); }
        public static void showError(Control owner, ResourceManager rm, int number)
        {
            Show(owner, GetText(rm, number), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void showErrorText(ResourceManager rm, int number, string text) { showErrorText(null, rm, number, text); }
        public static void showErrorText(Control owner, ResourceManager rm, int number, string text)
        {
            Show(owner, GetText(rm, number, text), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void showInfo(ResourceManager rm, int number) { showInfo(null, rm, number); }
        public static void showInfo(Control owner, ResourceManager rm, int number)
        {
            Show(owner, GetText(rm, number), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void showInfoText(ResourceManager rm, int number, string text) { showInfoText(null, rm, number, text); }
        public static void showInfoText(Control owner, ResourceManager rm, int number, string text)
        {
            Show(owner, GetText(rm, number, text), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static bool showQuestion(ResourceManager rm, int number) { return showQuestion(null, rm, number); }
        /// <summary>
        /// True only when the user answers Yes; No or closing the box gives false.
        /// </summary>
        public static bool showQuestion(Control owner, ResourceManager rm, int number)
        {
            return Show(owner, GetText(rm, number), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static bool showQuestionText(ResourceManager rm, int number, string text) { return showQuestionText(null, rm, number, text); }
        public static bool showQuestionText(Control owner, ResourceManager rm, int number, string text)
        {
            return Show(owner, GetText(rm, number, text), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public static DialogResult showYesNoCancel(ResourceManager rm, int number) { return showYesNoCancel(null, rm, number); }
        /// <summary>
        /// Returns the DialogResult itself so the caller can tell Yes, No and Cancel apart.
        /// </summary>
        public static DialogResult showYesNoCancel(Control owner, ResourceManager rm, int number)
        {
            return Show(owner, GetText(rm, number), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        public static DialogResult showYesNoCancelText(ResourceManager rm, int number, string text) { return showYesNoCancelText(null, rm, number, text); }
        public static DialogResult showYesNoCancelText(Control owner, ResourceManager rm, int number, string text)
        {
            return Show(owner, GetText(rm, number, text), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }
    }
}
