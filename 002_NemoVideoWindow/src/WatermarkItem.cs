/*
 * Draws a tiled, tilted text watermark across the control's whole area without taking mouse input.
 * Setting FirstLineText or SecondLineText builds a cached FormattedText whose font size comes from
 * watermarkConfig, so watermarkConfig must be assigned before non-empty text is set. OnRender then
 * stamps the cached lines as outline geometry in staggered columns rotated by -30 degrees, with
 * spacing and colors also read from watermarkConfig. Setting text does not itself request a
 * redraw, and nothing is drawn unless the first line is non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NemoVideoWindow
{
    public class WatermarkItem : UserControl
    {
        /// <summary>
        /// Cached text layouts built by the setters and reused on every render; each is null when
        /// its text is empty.
        /// </summary>
        private FormattedText m_firstLineFormatted;
        private FormattedText m_secondLineFormatted;

        private string m_firstLineText = "";
        public string FirstLineText
        {
            get => m_firstLineText;
            set
            {
                // Unchanged text skips the rebuild, so a later change to watermarkConfig.fontsize
                // does not resize the text until the string itself changes.
                if (m_firstLineText != value)
                {
                    m_firstLineText = value;
                    if (!string.IsNullOrEmpty(m_firstLineText))
                    {
                        int fontsize = 16;
                        // Reading watermarkConfig here throws NullReferenceException if no config
                        // was assigned before non-empty text is set.
                        if (watermarkConfig.fontsize == WaterMarkFontSize.SMALL)
                        {
                            fontsize = 14;
                        }
                        else if (watermarkConfig.fontsize == WaterMarkFontSize.LARGE)
                        {
                            fontsize = 20;
                        }
                        else
                        {
                            fontsize = 16;
                        }

                        // The typeface is taken from the control's font properties at the moment
                        // of setting; the Black brush has no effect because OnRender draws only
                        // the outline geometry with its own brushes.
                        m_firstLineFormatted = new FormattedText(m_firstLineText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                            fontsize, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Display);

                        m_firstLineFormatted.MaxLineCount = 1;
                        m_firstLineFormatted.MaxTextWidth = 240D;
                        m_firstLineFormatted.Trimming = TextTrimming.CharacterEllipsis;
                        m_firstLineFormatted.SetFontWeight(FontWeights.Normal);
                    }
                    else
                    {
                        m_firstLineFormatted = null;
                    }
                }
            }
        }

        private string m_secondLineText = "";
        public string SecondLineText
        {
            get => m_secondLineText;
            set
            {
                if (m_secondLineText != value)
                {
                    m_secondLineText = value;
                    if (!string.IsNullOrEmpty(m_secondLineText))
                    {
                        int fontsize = 14;
                        if (watermarkConfig.fontsize == WaterMarkFontSize.SMALL)
                        {
                            fontsize = 12;
                        }
                        else if (watermarkConfig.fontsize == WaterMarkFontSize.LARGE)
                        {
                            fontsize = 16;
                        }     
                        else
                        {
                            fontsize = 14;
                        }

                        m_secondLineFormatted = new FormattedText(m_secondLineText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                            fontsize, Brushes.Black, new NumberSubstitution(), TextFormattingMode.Display);

                        // The second line may wrap onto up to three lines within the same 240
                        // width, with no ellipsis.
                        m_secondLineFormatted.MaxLineCount = 3;
                        m_secondLineFormatted.MaxTextWidth = 240D;
                        m_secondLineFormatted.Trimming = TextTrimming.None;
                        m_secondLineFormatted.SetFontWeight(FontWeights.Normal);
                    }
                    else
                    {
                        m_secondLineFormatted = null;
                    }
                }
            }
        }

        public AppInfo AInfo { get; set; }

        public WatermarkConfig watermarkConfig { get; set; }

        public WatermarkItem()
        {
            // With hit testing off, clicks pass through the overlay to whatever lies beneath.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Without a first line nothing is drawn, even if a second line is set.
            if (m_firstLineFormatted == null)
            {
                return;
            }

            try
            {
                double tw = m_firstLineFormatted.Width;
                var th = m_firstLineFormatted.Height;
                if (m_secondLineFormatted != null)
                {
                    // tw becomes the wider of the two lines and sets the horizontal spacing of the
                    // tiles.
                    tw = Math.Max(tw, m_secondLineFormatted.Width);
                    th += m_secondLineFormatted.Height;
                }

                double intervalY = 140d;
                // The density sets the gap between tiles: SPARSE 180, DENSE 100, and any other
                // value 140.
                if (watermarkConfig.density == WaterMarkDensity.SPARSE)
                {
                    intervalY = 180d;
                }
                else if (watermarkConfig.density == WaterMarkDensity.DENSE)
                {
                    intervalY = 100d;
                }
                else
                {
                    intervalY = 140d;
                }

                // The column step is the text width plus the gap; for example, text 200 wide at
                // normal density gives intervalX = 340.
                double intervalX = tw + intervalY;

                // Row height is intervalX·2/√3, so 340 gives about 392.6; offset, half the text
                // width, pushes the first row down so the tilted text does not start above the top
                // edge.
                double h = intervalX * 2 / Math.Sqrt(3);
                double offset = tw / 2;
                // Ceiling keeps a partial column or row at the edge: width 1000 / 340 gives 3
                // columns, and height 600 gives (600-100)/392.6, rounded up to 2 rows.
                int cols = (int) Math.Ceiling(ActualWidth / intervalX);
                int rows = (int) Math.Ceiling((ActualHeight - offset) / h);


                //频窗额外的开销挺大的，水印不要用渐变
                Color background;
                Color forcolor;
                // Both colors keep fixed RGB values and only the alpha changes, from LIGHT
                // (faintest) through NORMAL to DARK; any other value falls back to NORMAL.
                if (watermarkConfig.color == WaterMarkColor.NORMAL)
                {
                    background = Color.FromArgb(0x1F, 0x24, 0x2E, 0x3E);
                    forcolor = Color.FromArgb(0x26, 0xFF, 0xFF, 0xFF);
                }
                else if (watermarkConfig.color == WaterMarkColor.LIGHT)
                {
                    background = Color.FromArgb(0x14, 0x24, 0x2E, 0x3E);
                    forcolor = Color.FromArgb(0x17, 0xFF, 0xFF, 0xFF);
                }
                else if (watermarkConfig.color == WaterMarkColor.DARK)
                {
                    background = Color.FromArgb(0x33, 0x24, 0x2E, 0x3E);
                    forcolor = Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF);
                }
                else
                {
                    background = Color.FromArgb(0x1F, 0x24, 0x2E, 0x3E);
                    forcolor = Color.FromArgb(0x26, 0xFF, 0xFF, 0xFF);
                }


                // The pen outlines the glyphs in the foreground color while the brush fills them
                // with the background color; both are built once per render and shared by every
                // tile.
                var wPen = new Pen(new SolidColorBrush(forcolor), 1);
                var bg_b = new SolidColorBrush(background);

                for (int row = 0; row < rows; row++)
                {                  
                    for (int col = 0; col < cols; col++)
                    {
                        var dx1 = col * intervalX;
                        var dy1 = offset + h / 2 + row * h;
                        // Even columns start at offset and odd columns half a row lower, which
                        // staggers the grid: with h ≈ 392.6 and offset 100, row 0 sits at y 100 in
                        // column 0 and at about y 296.3 in column 1.
                        if (col % 2 == 0)
                        {
                            dy1 = offset + row * h;
                        }

                        // The rotation pivots on each tile's own anchor, so each block tilts in
                        // place instead of swinging around the control's origin.
                        var rot = new RotateTransform(-30, dx1, dy1);
                        var point = new Point(dx1, dy1);
                        var geometry1 = m_firstLineFormatted.BuildGeometry(point);
                        
                        geometry1.Transform = rot;

                        drawingContext.DrawGeometry(bg_b, wPen, geometry1);

                        if (m_secondLineFormatted != null)
                        {
                            // The second line starts one first-line height below the anchor and
                            // uses the same rotation, so both lines tilt as one block.
                            point = new Point(dx1, dy1 + m_firstLineFormatted.Height);
                            var geometry2 = m_secondLineFormatted.BuildGeometry(point);
                            
                            geometry2.Transform = rot;

                            drawingContext.DrawGeometry(bg_b, wPen, geometry2);
                        }              
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a fault during drawing leaves the watermark
                // incomplete instead of propagating out of the render pass.
                LogHelper.Error(ex.ToString());
            }
        }
    }
}
