using System.Collections;
using System.Collections.Generic;

namespace Obbera.UI.Graph
{
    /// <summary>The curves of a TGraph; a new curve takes the settings stored for its number (position + 1).</summary>
    public class TGraphItems : List<TGraphItem>
    {
        private readonly TGraph m_graph;

        internal TGraphItems(TGraph graph)
        {
            m_graph = graph;
        }

        public TGraphItem Add(ArrayList values, string name)
        {
            TGraphItem item = new TGraphItem();
            // The caller's list is stored as it is, so later changes to it show in the curve.
            item.Graph = values;
            item.Name = name;
            item.Legend = name;
            item.Curve = Count + 1;
            item.Color = TGraph.DefaultColor(Count);
            Add(item);
            // Called after the item is added, so Count now equals the item's Curve number.
            m_graph.ApplySettings(item, Count);
            return item;
        }
    }
}
