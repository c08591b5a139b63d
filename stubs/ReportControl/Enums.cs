// Replaces the enums of XtremeReportControl (working replacement).
using System;

namespace XtremeReportControl
{
    /// <summary>
    /// Why ColumnOrderChangedEx was raised. The panes use two vocabularies for the same reasons, so
    /// each reason has one bit and several names.
    /// </summary>
    [Flags]
    public enum XTPReportColumnOrderChangedReason
    {
        xtpGridOrderChangedHide = 0x1,
        xtpColumnRemoved = xtpGridOrderChangedHide,
        xtpGridOrderChangedDrop = 0x2,
        xtpColumnReorder = xtpGridOrderChangedDrop,
        xtpGridOrderChangedVisible = 0x4,
        xtpGridOrderChangedShow = xtpGridOrderChangedVisible,
        xtpColumnShown = xtpGridOrderChangedVisible,
        xtpGridOrderChangedSort = 0x8,
        xtpColumnSort = xtpGridOrderChangedSort,
        xtpColumnAdded = 0x10
    }

    [Flags]
    public enum XTPReportDragDrop
    {
        xtpReportAllowDrop = 0x1,
        xtpReportAllowDrag = 0x2
    }

    /// <summary>
    /// With Manual, the control raises OLEDragOver and lets the handler choose the effect; otherwise
    /// it refuses every drop.
    /// </summary>
    public enum OLEDropConstants
    {
        xtpOLEDropNone = 0,
        xtpOLEDropManual = 1
    }
}
