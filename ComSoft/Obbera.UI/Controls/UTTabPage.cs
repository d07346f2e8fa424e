using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;

namespace Obbera.UI.Controls
{
    /// <summary>Adds tabs to an UltraTabControl with text (and image) from the resources.</summary>
    public static class UTTabPage
    {
        public static UltraTabPageControl AddPage(ResourceManager rm, UltraTabControl tabControl, string textKey)
        {
            // An empty image key adds the tab with no image.
            return AddPage(rm, tabControl, textKey, string.Empty);
        }

        /// <summary>New tab whose text is the resource textKey and whose image the resource imageKey (none when empty or missing).</summary>
        public static UltraTabPageControl AddPage(ResourceManager rm, UltraTabControl tabControl, string textKey, string imageKey)
        {
            // The text key also serves as the tab's key.
            UltraTab tab = tabControl.Tabs.Add(textKey, Localize.GetText(rm, textKey));
            if (!string.IsNullOrEmpty(imageKey))
            {
                // A missing image resource leaves the tab without an image. Only that exception is
                // caught.
                try { tab.Appearance.Image = rm.GetObject(imageKey); }
                catch (MissingManifestResourceException) { }
            }
            tab.TabPage.BackColor = UIDefaults.BackColor;
            return tab.TabPage;
        }
    }
}
