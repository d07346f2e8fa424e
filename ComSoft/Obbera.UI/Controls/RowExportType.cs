namespace Obbera.UI.Controls
{
    /// <summary>Which rows TDataList.ExportVisibleEntries writes: all visible rows or only the selected ones.</summary>
    public enum RowExportType
    {
        /// <summary>
        /// SelectedRow means the checked rows when the list shows check boxes.
        /// </summary>
        Total, SelectedRow,
    }
}
