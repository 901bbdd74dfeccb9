/*
 * Maps a layout to the most video tiles it shows and tells which layouts keep members in their
 * tiles. Most modes get a fixed count from a table, but a specified preview takes its count from
 * the layout type of the last specified list that InfomationCollector holds, looked up through the
 * second overload.
 */
namespace NemoVideoWindow
{
    /// <summary>
    /// 布局相关的计算：每种布局最多显示的画面数，以及是否需要尽量保持成员位置
    /// </summary>
    partial class LayoutTool
    {
        /// <summary>
        /// Any mode not listed, and a specified preview before any specified list is held, gets one
        /// tile.
        /// </summary>
        public static int LayoutWindowCountLimit(LayoutMode mode)
        {
            switch (mode)
            {
                case LayoutMode.NplusOneMode:
                    return 6;
                case LayoutMode.MxNMode:
                    return 16;
                case LayoutMode.AllSeeOneMode:
                    return 5;
                case LayoutMode.CustomLShape_8:
                    return 8;
                case LayoutMode.SpecifyPreview:
                    // The count depends on the layout type of the latest list, so it can change
                    // while the mode stays SpecifyPreview. For example, a list with EmType3x2
                    // gives 6.
                    if (InfomationCollector.LastSpecifyListInfo != null)
                    {
                        return LayoutWindowCountLimit(InfomationCollector.LastSpecifyListInfo.emSpecifyPreviewLayoutType);
                    }
                    return 1;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Grid types give rows times columns, so 4x3 gives 12 and 5x4 gives 20. The L shapes give
        /// the count in their name, and any other type gives 1.
        /// </summary>
        public static int LayoutWindowCountLimit(SpecifyPreviewLayoutType type)
        {
            switch (type)
            {
                case SpecifyPreviewLayoutType.EmType1x1:
                    return 1;
                case SpecifyPreviewLayoutType.EmType1x2:
                    return 2;
                case SpecifyPreviewLayoutType.EmType1x3:
                    return 3;
                case SpecifyPreviewLayoutType.EmType2x2:
                    return 4;
                case SpecifyPreviewLayoutType.EmType3x2:
                    return 6;
                case SpecifyPreviewLayoutType.EmTypeLShape_8:
                    return 8;
                case SpecifyPreviewLayoutType.EmType3x3:
                    return 9;
                case SpecifyPreviewLayoutType.EmType4x3:
                    return 12;
                case SpecifyPreviewLayoutType.EmType4x4:
                    return 16;
                case SpecifyPreviewLayoutType.EmType5x4:
                    return 20;
                case SpecifyPreviewLayoutType.EmTypeLShape_10:
                    return 10;
                case SpecifyPreviewLayoutType.EmTypeLShape_12:
                    return 12;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Grid layouts keep members in their tiles when the list changes; a specified preview
        /// places every member itself and all-see-one pins the main view.
        /// </summary>
        public static bool NeedKeepMemberPositionAsPosible(LayoutMode mode)
        {
            return mode == LayoutMode.NplusOneMode || mode == LayoutMode.MxNMode || mode == LayoutMode.CustomLShape_8;
        }
    }
}
