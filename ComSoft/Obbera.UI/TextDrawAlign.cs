namespace Obbera.UI
{
    /// <summary>Alignment of a report field's text, stored as its value (Report design's keys: 0 left, 1 centre, 2 right,
    /// 3 full justify, 4 left and vertically centred); the other names are those the report code reads them by.</summary>
    public enum TextDrawAlign
    {
        /// <summary>
        /// Aliases share values, so a value cannot tell its names apart. TopRight (3) is drawn as
        /// full justify, not right-aligned.
        /// </summary>
        Left = 0, Center = 1, Right = 2, TopRight = 3, VerticalCenter = 4,
        left = Left, TopLeft = Left, MiddleLeft = Left, TextTopLeft = Left,
        MiddleCenter = Center, TextCenterCenter = Center, MiddleRight = Right, TextCenterRight = Right,
        /// <summary>
        /// TopCenter draws left-aligned and vertically centred.
        /// </summary>
        TopCenter = VerticalCenter, TextCenterLeft = VerticalCenter,
    }
}
