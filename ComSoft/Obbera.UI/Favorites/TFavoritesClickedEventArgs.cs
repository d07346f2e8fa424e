/*
 * Event signature for TFavorites.ItemClicked: the handler receives the clicked row's ModulIndex
 * through the read-only Index field.
 */
using System;
using Obbera.Modul;

namespace Obbera.UI.Favorites
{
    public delegate void TFavoritesClickedEventHandler(object sender, TFavoritesClickedEventArgs e);

    /// <summary>The module of the favourite clicked.</summary>
    public class TFavoritesClickedEventArgs : EventArgs
    {
        public readonly ModulIndex Index;

        public TFavoritesClickedEventArgs(ModulIndex index)
        {
            Index = index;
        }
    }
}
