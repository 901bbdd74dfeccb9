using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// WhiteboardToolbar.xaml 的交互逻辑
    /// Tool bar of the annotation window: tool, colour and thickness. It only reports the choice;
    /// the annotation window applies it to its canvas.
    /// </summary>
    public partial class WhiteboardToolbar : Window
    {
        /// <summary>
        /// Width of the eraser, also sent as the width of erase lines.
        /// </summary>
        public const double ERASER_WIDTH = 20;

        /// <summary>
        /// Colours as sent on the wire (RGBA text) and drawn locally. White is the erase colour,
        /// None the colour of the empty line sent before a clear.
        /// </summary>
        public static readonly Dictionary<WhiteboardColorType, WhiteboardColorData> ColorType2ColorData = new Dictionary<WhiteboardColorType, WhiteboardColorData>()
        {
            {WhiteboardColorType.None, new WhiteboardColorData("#0", Colors.Transparent)},
            {WhiteboardColorType.White, new WhiteboardColorData("#FFFFFFFF")},
            {WhiteboardColorType.Black, new WhiteboardColorData("#000000FF")},
            {WhiteboardColorType.Red, new WhiteboardColorData("#FF0000FF")},
            {WhiteboardColorType.Yellow, new WhiteboardColorData("#FFFF00FF")},
            {WhiteboardColorType.Green, new WhiteboardColorData("#00FF00FF")},
            {WhiteboardColorType.Blue, new WhiteboardColorData("#0000FFFF")},
            {WhiteboardColorType.HighlighterBlack, new WhiteboardColorData("#00000080")},
            {WhiteboardColorType.HighlighterRed, new WhiteboardColorData("#FF000080")},
            {WhiteboardColorType.HighlighterYellow, new WhiteboardColorData("#FFFF0080")},
            {WhiteboardColorType.HighlighterGreen, new WhiteboardColorData("#00FF0080")},
            {WhiteboardColorType.HighlighterBlue, new WhiteboardColorData("#0000FF80")},
        };

        public event EventHandler<ButtonClickEventArgs> ButtonClicked;
        public event EventHandler<ColorEventArgs> ColorChanged;
        public event EventHandler<ThicknessEventArgs> ThicknessSelected;

        private CommandType m_tool = CommandType.Pencil;
        private WhiteboardColorType m_color = WhiteboardColorType.Red;
        private ThicknessType m_thickness = ThicknessType.Thickness1;

        public WhiteboardToolbar(bool isAnnotation)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The highlighter draws the chosen colour half transparent.
        /// </summary>
        public WhiteboardColorType CurrentColor
        {
            get
            {
                if (m_tool == CommandType.Highlighter)
                {
                    return (WhiteboardColorType)Enum.Parse(typeof(WhiteboardColorType), "Highlighter" + m_color);
                }
                return m_color;
            }
        }

        public int CurrentThickness
        {
            get { return (int)m_thickness; }
        }

        /// <summary>
        /// Back to the mouse, red, thinnest line, and tells the listener so its canvas matches. The
        /// mouse keeps the shared screen usable until a pen is picked.
        /// </summary>
        public void Reset()
        {
            m_tool = CommandType.Mouse;
            m_color = WhiteboardColorType.Red;
            m_thickness = ThicknessType.Thickness1;
            mouseBtn.IsChecked = true;
            redBtn.IsChecked = true;
            thickness1.IsChecked = true;
            ButtonClicked?.Invoke(this, new ButtonClickEventArgs(m_tool));
            ColorChanged?.Invoke(this, new ColorEventArgs(ColorType2ColorData[CurrentColor].Color));
            ThicknessSelected?.Invoke(this, new ThicknessEventArgs(m_thickness));
        }

        private void tool_Click(object sender, RoutedEventArgs e)
        {
            CommandType cmd = (CommandType)Enum.Parse(typeof(CommandType), (string)((FrameworkElement)sender).Tag);
            // Clear and save are one-off actions; the drawing tool stays selected.
            if (cmd != CommandType.Clear && cmd != CommandType.Save)
            {
                m_tool = cmd;
            }
            ButtonClicked?.Invoke(this, new ButtonClickEventArgs(cmd));
        }

        private void color_Click(object sender, RoutedEventArgs e)
        {
            m_color = (WhiteboardColorType)Enum.Parse(typeof(WhiteboardColorType), (string)((FrameworkElement)sender).Tag);
            ColorChanged?.Invoke(this, new ColorEventArgs(ColorType2ColorData[CurrentColor].Color));
        }

        private void thickness_Click(object sender, RoutedEventArgs e)
        {
            m_thickness = (ThicknessType)Enum.Parse(typeof(ThicknessType), (string)((FrameworkElement)sender).Tag);
            ThicknessSelected?.Invoke(this, new ThicknessEventArgs(m_thickness));
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
