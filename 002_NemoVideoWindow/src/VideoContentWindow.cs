/*
 * Builds, in code, a borderless black window that is hidden from the taskbar. Its grid holds a
 * SlidebarArea in a left column and, in a right column four times wider, a single Border for the
 * main video. SetMainControl fills that Border with the meeting window's control for the current
 * main pid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// 全场一律（all-see-one）时覆盖在会议窗口视频区上的窗口：左侧一列其它成员，右侧主画面。
    /// The meeting window shows, hides and moves it (ResizeContentWindow).
    /// </summary>
    public partial class VideoContentWindow : Window
    {
        public SlidebarArea LeftSlidbar { get; private set; }

        /// <summary>
        /// The main video cell; as a Border it holds at most one child.
        /// </summary>
        private Border m_mainCell = new Border();

        public VideoContentWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Background = Brushes.Black;

            Grid grid = new Grid();
            ColumnDefinition left = new ColumnDefinition();
            left.Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinition right = new ColumnDefinition();
            // Star widths 1 and 4 give the side bar one fifth of the window width and the main
            // cell four fifths.
            right.Width = new GridLength(4, GridUnitType.Star);
            grid.ColumnDefinitions.Add(left);
            grid.ColumnDefinitions.Add(right);

            LeftSlidbar = new SlidebarArea(GlobalControl.G_MeetingWindow);
            Grid.SetColumn(LeftSlidbar, 0);
            grid.Children.Add(LeftSlidbar);
            Grid.SetColumn(m_mainCell, 1);
            grid.Children.Add(m_mainCell);
            Content = grid;
        }

        /// <summary>
        /// Puts the main pid's control into the main cell.
        /// </summary>
        public void SetMainControl()
        {
            VideoControl control = GlobalControl.G_MeetingWindow.GetVideoControl(InfomationCollector.MainPid, m_mainCell);
            // A null control leaves the current child in place, and a control that is already
            // shown is not reassigned.
            if (control != null && m_mainCell.Child != control)
            {
                m_mainCell.Child = control;
            }
        }
    }
}
