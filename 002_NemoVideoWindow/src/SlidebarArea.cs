/*
 * Lays VideoControls out in a WPF Grid that it creates as its own content. The layout mode set
 * through SidbarSwitchLayoutMode and the number of controls shown decide the grid's shape: a plain
 * columns-by-rows grid, an L shape around a large main cell, or a main row over a strip. In
 * SpecifyPreview mode the shape comes from the last specify-list info. Each AddVideoControlToGrid
 * call rebuilds the definitions only when something changed, then moves the control into the cell
 * its Index maps to.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// 视频画面区域：按布局把 VideoControl 摆放在 CellsGrid 的格子里。
    /// An area that never gets SidbarSwitchLayoutMode (the left bar of the content window) keeps
    /// the all-see-one shape: one column, one row per control.
    /// </summary>
    public partial class SlidebarArea : UserControl
    {
        public Grid CellsGrid { get; private set; }

        private LayoutMode m_mode = LayoutMode.AllSeeOneMode;
        private SpecifyPreviewLayoutType m_specifyType = SpecifyPreviewLayoutType.EmType1x1;
        private int m_count = -1;
        /// <summary>
        /// Null until the first build, so the first ResetLayout never returns early, even for the
        /// starting count of -1.
        /// </summary>
        private LayoutMode? m_builtMode = null;

        // Shape of the grid built for m_mode/m_count: a plain cols x rows grid, an L shape of
        // m_lSize x m_lSize, or main-over-strip (N+1).
        private int m_rows = 1;
        private int m_cols = 1;
        /// <summary>
        /// A value of 0 means no L shape, and the cell math then uses m_cols and m_rows.
        /// </summary>
        private int m_lSize = 0;
        private bool m_nPlusOne = false;

        public SlidebarArea(MeetingWindow owner)
        {
            CellsGrid = new Grid();
            this.Content = CellsGrid;
        }

        public void SidbarSwitchLayoutMode(LayoutMode mode, int count)
        {
            try
            {
                m_mode = mode;
                ResetLayout(count);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Places the control in the cell of its Index; count is the number of controls shown, so
        /// the grid is rebuilt when it changes.
        /// </summary>
        public void AddVideoControlToGrid(VideoControl control, int count)
        {
            try
            {
                // The grid is rebuilt only if mode, count or specify type changed, so placing each
                // control with the same count keeps the existing definitions.
                ResetLayout(count);
                if (control.Parent != CellsGrid)
                {
                    // A WPF element can have only one parent, so the control is detached from any
                    // previous one before being added here.
                    CommonFunc.SetParentNull(control, null);
                    CellsGrid.Children.Add(control);
                }

                int index = control.Index;
                int row = 0, col = 0, rowSpan = 1, colSpan = 1;
                if (m_lSize > 1)
                {
                    // 0: main view; 1..n-1: right column; n..2n-1: bottom row.
                    if (index == 0)
                    {
                        // With m_lSize 4 the main view spans the top-left 3 x 3 cells, indexes 1
                        // to 3 fill rows 0 to 2 of column 3, and indexes 4 to 7 fill row 3: eight
                        // cells in all.
                        rowSpan = m_lSize - 1;
                        colSpan = m_lSize - 1;
                    }
                    else if (index < m_lSize)
                    {
                        row = index - 1;
                        col = m_lSize - 1;
                    }
                    else
                    {
                        row = m_lSize - 1;
                        col = index - m_lSize;
                    }
                }
                else if (m_nPlusOne)
                {
                    if (index == 0)
                    {
                        // With count 4 there are 3 columns; the main view spans them all in row 0,
                        // and indexes 1 to 3 land in row 1, columns 0 to 2.
                        colSpan = m_cols;
                    }
                    else
                    {
                        row = 1;
                        col = index - 1;
                    }
                }
                else
                {
                    // Row-major fill: with 3 columns, index 4 goes to row 1, column 1.
                    row = index / m_cols;
                    col = index % m_cols;
                }
                // Every attached value is set, spans included, so a control that was the main view
                // loses its large span when it moves.
                Grid.SetRow(control, row);
                Grid.SetColumn(control, col);
                Grid.SetRowSpan(control, rowSpan);
                Grid.SetColumnSpan(control, colSpan);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        private void ResetLayout(int count)
        {
            SpecifyPreviewLayoutType specifyType = m_specifyType;
            // When no specify-list info exists, the previously used type is kept; at first that is
            // EmType1x1, which falls to the one-cell default.
            if (m_mode == LayoutMode.SpecifyPreview && InfomationCollector.LastSpecifyListInfo != null)
            {
                specifyType = InfomationCollector.LastSpecifyListInfo.emSpecifyPreviewLayoutType;
            }
            if (count == m_count && specifyType == m_specifyType && m_builtMode == m_mode)
            {
                return;
            }
            m_count = count;
            m_specifyType = specifyType;
            m_builtMode = m_mode;

            // These are cleared first so that only the L and N+1 cases below turn them on.
            m_lSize = 0;
            m_nPlusOne = false;
            switch (m_mode)
            {
                case LayoutMode.NplusOneMode:
                    m_nPlusOne = count > 1;
                    // There is one column per strip control. Count 4 gives 3 columns and 2 rows;
                    // count 1 gives a single cell with no strip.
                    m_cols = Math.Max(1, count - 1);
                    m_rows = m_nPlusOne ? 2 : 1;
                    break;
                case LayoutMode.MxNMode:
                    // Near-square grid: count 5 gives 3 columns and 2 rows, and count 0 still
                    // gives one cell.
                    m_cols = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(count)));
                    m_rows = Math.Max(1, (int)Math.Ceiling((double)count / m_cols));
                    break;
                case LayoutMode.CustomLShape_8:
                    // Two or more controls get an L shape of side 4 with eight cells; a single
                    // control gets one cell.
                    SetGrid(count > 1 ? 4 : 0, 1, 1);
                    break;
                case LayoutMode.SpecifyPreview:
                    switch (specifyType)
                    {
                        case SpecifyPreviewLayoutType.EmType1x2: SetGrid(0, 2, 1); break;
                        case SpecifyPreviewLayoutType.EmType1x3: SetGrid(0, 3, 1); break;
                        case SpecifyPreviewLayoutType.EmType2x2: SetGrid(0, 2, 2); break;
                        // SetGrid takes columns before rows, so this gives 3 columns and 2 rows.
                        case SpecifyPreviewLayoutType.EmType3x2: SetGrid(0, 3, 2); break;
                        case SpecifyPreviewLayoutType.EmTypeLShape_8: SetGrid(4, 1, 1); break;
                        case SpecifyPreviewLayoutType.EmType3x3: SetGrid(0, 3, 3); break;
                        case SpecifyPreviewLayoutType.EmType4x3: SetGrid(0, 4, 3); break;
                        case SpecifyPreviewLayoutType.EmType4x4: SetGrid(0, 4, 4); break;
                        case SpecifyPreviewLayoutType.EmType5x4: SetGrid(0, 5, 4); break;
                        case SpecifyPreviewLayoutType.EmTypeLShape_10: SetGrid(5, 1, 1); break;
                        case SpecifyPreviewLayoutType.EmTypeLShape_12: SetGrid(6, 1, 1); break;
                        default: SetGrid(0, 1, 1); break;
                    }
                    break;
                default:
                    // all-see-one: the bar beside the main view, one control per row
                    m_cols = 1;
                    m_rows = Math.Max(1, count);
                    break;
            }

            // Children already in the grid keep their old row and column values until
            // AddVideoControlToGrid places them again.
            CellsGrid.RowDefinitions.Clear();
            CellsGrid.ColumnDefinitions.Clear();
            int rows = m_lSize > 1 ? m_lSize : m_rows;
            int cols = m_lSize > 1 ? m_lSize : m_cols;
            for (int i = 0; i < rows; i++)
            {
                RowDefinition row = new RowDefinition();
                // N+1: the main view takes four fifths of the height
                row.Height = new GridLength((m_nPlusOne && i == 0) ? 4 : 1, GridUnitType.Star);
                CellsGrid.RowDefinitions.Add(row);
            }
            for (int i = 0; i < cols; i++)
            {
                CellsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        private void SetGrid(int lSize, int cols, int rows)
        {
            m_lSize = lSize;
            m_cols = cols;
            m_rows = rows;
        }
    }
}
