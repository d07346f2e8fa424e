namespace Obbera.Modul.ReportDesign
{
    /// <summary>
    /// Index of the tree images of the DataFieldsDialog (its image list holds Bitmap.Folder16, then Bitmap.Text16).
    /// </summary>
    internal enum DataFieldImage
    {
        /// <summary>
        /// The order must match the image list: Folder = 0, Text = 1.
        /// </summary>
        Folder,
        Text
    }
}
