// Stand-in for Unity's IMGUI enums: EventType, ScaleMode, TextAnchor, TextClipping.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A subset of Unity's IMGUI enum members, keeping Unity's numbers.
    /// </summary>
    public enum EventType
    {
        MouseUp = 1,
        Repaint = 7,
        Layout = 8,
        [Obsolete("Use EventType.Repaint")]
        repaint = Repaint
    }

    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public enum TextClipping
    {
        Overflow = 0
    }
}
