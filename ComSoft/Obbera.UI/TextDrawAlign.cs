using System;

namespace Obbera.UI
{
    /// <summary>Where a text sits in its rectangle: one horizontal flag (Left/Center/Right) and one vertical (Top/Middle/Bottom; none = Top).</summary>
    [Flags]
    public enum TextDrawAlign
    {
        Left = 1, Center = 2, Right = 4, Top = 8, Middle = 16, Bottom = 32,
        TopLeft = Top | Left, TopCenter = Top | Center, TopRight = Top | Right,
        MiddleLeft = Middle | Left, MiddleCenter = Middle | Center, MiddleRight = Middle | Right,
        BottomLeft = Bottom | Left, BottomCenter = Bottom | Center, BottomRight = Bottom | Right,
        left = Left, VerticalCenter = Middle,
        TextTopLeft = TopLeft, TextCenterLeft = MiddleLeft, TextCenterCenter = MiddleCenter, TextCenterRight = MiddleRight,
    }
}
