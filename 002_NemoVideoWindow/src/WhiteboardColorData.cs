/*
 * Pairs a whiteboard colour's hex text with a WPF Color, and defines the colour choices, drawing
 * commands and EventArgs types that carry a chosen command, colour or thickness to event handlers.
 */
using System.Windows.Media;
using System;

namespace NemoVideoWindow
{
    public class WhiteboardColorData
    {
        private string mRgbaStr;
        private Color mColor;

        public string RgbaStr
        {
            get { return mRgbaStr; }
        }

        public Color Color
        {
            get { return mColor; }
        }

        public WhiteboardColorData(string rgbaStr)
        {
            this.mRgbaStr = rgbaStr;
            // FromHtml reads eight hex digits as AARRGGBB, so for RRGGBBAA text every channel
            // lands one place over.
            System.Drawing.Color dc = System.Drawing.ColorTranslator.FromHtml(mRgbaStr);
            // Rotates the channels back: "#FF000080" parses as A=FF, R=00, G=00, B=80 and becomes
            // alpha 0x80, red 0xFF, which is half-transparent red.
            this.mColor = System.Windows.Media.Color.FromArgb(dc.B, dc.A, dc.R, dc.G);
        }
        /// <summary>
        /// Stores both values as given without parsing, so the text and the colour need not match.
        /// </summary>
        public WhiteboardColorData(string rgbaStr, Color color)
        {
            this.mRgbaStr = rgbaStr;
            this.mColor = color;
        }
    }
    public enum WhiteboardColorType
    {
        None,
        White,
        Black,
        Red,
        Yellow,
        Green,
        Blue,
        HighlighterBlack,
        HighlighterRed,
        HighlighterYellow,
        HighlighterGreen,
        HighlighterBlue
    }

    public enum CommandType
    {
        Pencil,
        Highlighter,
        Eraser,
        Laser,
        Mouse,
        Clear,
        Save
    }

    #region event EventArgs subclass
    public class ButtonClickEventArgs : EventArgs
    {
        public CommandType CommandType { get; set; }
        public ButtonClickEventArgs(CommandType command)
        {
            this.CommandType = command;
        }
    }
    public class ColorEventArgs : EventArgs
    {
        public Color Color { get; set; }
        public ColorEventArgs(Color color)
        {
            Color = color;
        }
    }
    public class ThicknessEventArgs : EventArgs
    {
        public ThicknessType Width { get; set; }
        public ThicknessEventArgs(ThicknessType width)
        {
            Width = width;
        }
    }
    #endregion
}
