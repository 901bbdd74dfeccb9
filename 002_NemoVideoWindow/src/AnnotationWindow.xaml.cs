/*
 * Overlays an InkCanvas on shared content and exchanges annotation lines with the meeting through
 * NemoManager and its callbacks. When this client is not the content sender, local input becomes
 * points on a 0–1000 grid relative to the canvas size. These points are thinned and sent in
 * batches of four: the first batch of a line carries colour and width through
 * StartAnnotationDrawing, later batches go through ContinueAnnotationDrawing, and the closing
 * batch is flagged complete with a fresh line id. When this client is the sender, remote batches
 * are buffered per sender-and-sequence key until a point with zero width ends the line, then
 * acknowledged and drawn or erased using attributes cached per line id. Window_Loaded must run
 * first, because it fixes the sending flag, creates the toolbar, sets window ownership and
 * attaches the input handlers.
 */
using NemoSDK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.IO;

namespace NemoVideoWindow
{
    /// <summary>
    /// AnnotationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotationWindow : Window
    {
        /// <summary>
        /// Id made by generateCurLineUUID for the last local line; inkCanvas_StrokeCollected sends
        /// it with the closing batch right after using it as the key in m_UUID2Stroke.
        /// </summary>
        private string m_curLineUUID;
        /// <summary>
        /// Stroke property key under which server-drawn strokes keep their line id;
        /// DrawLineByPointsFromServer uses it to find the stroke to extend, and
        /// inkCanvas_StrokeCollected skips strokes that carry it.
        /// </summary>
        private Guid m_linePropertyid = new Guid("10B8A7E4-AE32-40D6-82A2-6B8DFD3FEC27");
        /// <summary>
        /// Sender id of this client, compared case-insensitively with the id on incoming lines.
        /// </summary>
        private string CurrentUid
        {
            get { return InfomationCollector.LoginInfo.id + "@DESK"; }//appsharing share content in SDK only support PCU, so here only use "@DESK"
        }
        /// <summary>
        /// Read once in Window_Loaded from the share state; false means local strokes are sent,
        /// true means remote lines are acknowledged and rendered.
        /// </summary>
        private bool m_contentSending;
        /// <summary>
        /// When true, completed remote lines whose sender id matches CurrentUid are not rendered;
        /// set after local batches are sent and cleared by Reset.
        /// </summary>
        private bool m_ignoreSelfLine;
        /// <summary>
        /// Whether the current local line has already sent its first batch through
        /// StartAnnotationDrawing; reset at each line end and by ReStartAnnotation.
        /// </summary>
        private bool m_firstSended;
        /// <summary>
        /// Local points in 0–1000 canvas-relative units waiting to be sent; flushed whenever four
        /// accumulate.
        /// </summary>
        private List<Point> m_drawingPointList = new List<Point>();
        /// <summary>
        /// Drawing attributes per remote line key (sender&amp;seq=N), replaced whenever a completed
        /// line carries colour and width.
        /// </summary>
        private Dictionary<string, DrawingAttributes> m_lines = new Dictionary<string, DrawingAttributes>();
        /// <summary>
        /// Local strokes keyed by the line id sent with their closing batch, so an acknowledgement
        /// for that id can find the stroke.
        /// </summary>
        private Dictionary<string, Stroke> m_UUID2Stroke = new Dictionary<string, Stroke>();
        /// <summary>
        /// Last toolbar command; the press and move handlers skip point capture while it is Mouse.
        /// </summary>
        private CommandType m_cmdType;
        /// <summary>
        /// Set when a remote line has ended, so the next batch clears the buffer before adding to
        /// it.
        /// </summary>
        private bool m_lineComplete;
        /// <summary>
        /// Key of the remote line being buffered, empty between lines.
        /// </summary>
        private string m_lineId;
        /// <summary>
        /// Points of the remote line being assembled across batches.
        /// </summary>
        private List<SDKWhiteboardPoint> m_renderPointsList = new List<SDKWhiteboardPoint>();
        /// <summary>
        /// Last bounds of the shared application window seen by the polling loop in Window_Loaded,
        /// accessed under m_tempRcLock.
        /// </summary>
        private Win32Api.RECT m_tempRc;
        private object m_tempRcLock = new object();
        /// <summary>
        /// Request remembered by ShowToobar so OnContentRendered can show the toolbar once the
        /// window has been drawn.
        /// </summary>
        private bool m_shouldShowToolbar;
        public bool IsClosed { get; private set; }
        /// <summary>
        /// Set in OnContentRendered; ShowToobar positions and shows the toolbar only after this.
        /// </summary>
        public bool IsRendered;
        private WhiteboardToolbar m_toolbar;
        /// <summary>
        /// Timer that closes the toolbar toast about five seconds after the toolbar is shown.
        /// </summary>
        private System.Threading.Timer m_timer;

        /// <summary>
        /// Passed to GetConfigInfoByAppinfo to find the folder offered for saved screenshots.
        /// </summary>
        private AppInfo m_appinfo;

        /// <summary>
        /// Subscribes to the SDK annotation callbacks; OnClosing removes them with new delegates,
        /// which works because delegates built from the same instance method compare equal.
        /// </summary>
        public AnnotationWindow(AppInfo appinfo)
        {
            this.InitializeComponent();

            this.m_appinfo = appinfo;

            NemoManager.Instance.Callback.AnnotationLineRecvedEvent += new AnnotationLineRecvedHandler(this.onAnnotationNotifyLineRecved);
            NemoManager.Instance.Callback.AnnotationLineDrawedEvent += new AnnotationLineDrawedHandler(this.onAnnotationLineDrawed);
            NemoManager.Instance.Callback.AnnotationLineClearedEvent += new AnnotationLineClearedHandler(this.onWhiteboardAllLinesCleared);
            LogHelper.Info("init AnnotationWindow");
        }

        #region evnet handler

        /// <summary>
        /// Drops all strokes and cached line attributes; m_UUID2Stroke and any partly buffered
        /// remote line are left untouched.
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            inkCanvas.Strokes.Clear();
            m_lines.Clear();
        }

        /// <summary>
        /// Handles an acknowledgement carrying a line id (cid): only when that id maps to a local
        /// stroke still present on the canvas is anything removed. A missing cid or an unknown id
        /// does nothing.
        /// </summary>
        public void onAnnotationNotifyLineRecved(SDKNotifyRecvedCommandMetaData info)
        {
            if (string.IsNullOrEmpty(info?.cid) == false)
            {
                if (m_UUID2Stroke.ContainsKey(info.cid) == true && inkCanvas.Strokes.Contains(m_UUID2Stroke[info.cid]))
                {
                    inkCanvas.Strokes.Remove(m_UUID2Stroke[info.cid]);

                    if (inkCanvas.Strokes.Count > 0)//Receive whiteboard CMD_NOTIFY_ARRIVE, clear all inkCanvas
                    {
                        inkCanvas.Strokes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Receives remote line batches. Batches with the same key are appended; a batch with a
        /// different key first discards the unfinished buffer. The line ends when the last buffered
        /// point has w equal to 0; a null point or null w counts as unfinished. Example: three
        /// batches for a&amp;seq=3 whose last widths are 4, 4 and 0 complete on the third, and all
        /// their points are rendered together. Acknowledgement and rendering happen only while
        /// sending content. Batches arriving while the window is hidden are dropped by the early
        /// return.
        /// </summary>
        public void onAnnotationLineDrawed(SDKDrawLineResponseData data)
        {
            if (this.IsVisible == false) return;

            if (m_lineComplete == true)//Empty the data, after each line has completed successfully
            {
                m_lineComplete = false;
                m_renderPointsList.Clear();
            }

            if (string.IsNullOrEmpty(m_lineId))
            {
                m_lineId = GetLineId(data.id, data.seq);
            }
            else
            {
                // A new key before the old line ended drops the old line's partial points so they
                // are not mixed into the new line.
                if (m_lineId != GetLineId(data.id, data.seq))
                {
                    m_renderPointsList.Clear();
                    m_lineId = GetLineId(data.id, data.seq);
                }
            }

            m_renderPointsList.AddRange(data.p);

            if (m_renderPointsList.Last()?.w != 0)//Not finished ? continue
            {
                return;
            }

            //finished
            m_lineId = string.Empty;
            // The buffer is kept after completion because it is rendered below; the completion
            // flag makes the next batch clear it.
            m_lineComplete = true;

            #region send response
            if (m_contentSending == true)
            {
                if (!string.IsNullOrEmpty(data.cid))
                {
                    // Acknowledges the finished line to the SDK by its cid, only when the batch
                    // carries one.
                    NemoManager.Instance.NotifyAnnotationRecved(data.cid);
                }
            }
            #endregion

            #region render
            if (m_contentSending == true)
            {
                //If we send the line, totally ignore it. (Exception ignore off)
                if (m_ignoreSelfLine == false || this.CurrentUid.Equals(data.id, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    // The last point with a non-null colour and a width above zero decides the
                    // line's attributes; zero-width points such as the closing one never override
                    // it. Example: widths 6, 6, 0 with colour c give c and 6.
                    string definedColorStr = string.Empty;
                    int definedWidth = 0;
                    string lineId = GetLineId(data.id, data.seq);

                    foreach (var itr in m_renderPointsList)
                    {
                        if (itr != null)
                        {
                            if (itr.c != null && itr.w != null)
                            {
                                if (itr.w > 0)
                                {
                                    definedColorStr = itr.c;
                                    definedWidth = (int)itr.w;
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(definedColorStr) && definedWidth > 0)//this line maybe not define the color and width info, only send a erase info which only define the erase width info
                    {
                        UpdateLineDrawingAttributeDict(lineId, definedColorStr, definedWidth);
                    }
                    else
                    {
                        LogHelper.Error(string.Format("line from server data error, color : {0}, width : {1}", definedColorStr, definedWidth));
                    }

                    // The cached entry may come from an earlier completed line with the same key
                    // if this line carried no colour or width.
                    if (m_lines.ContainsKey(lineId))
                    {
                        // White is treated as an eraser: its width is converted from 0–1000 units
                        // to canvas pixels, e.g. 20 on an 800-pixel-wide canvas gives 16, and
                        // strokes under the points are cut instead of drawing a new stroke.
                        if (m_lines[lineId].Color == Colors.White)
                        {
                            double eraserWidth = ConvertToCanvasValue(m_lines[lineId].Width);
                            this.EraseLineByPointsFromServer(m_renderPointsList.ToArray(), eraserWidth);
                        }
                        else
                        {
                            DrawLineByPointsFromServer(m_renderPointsList.ToArray(), lineId);
                        }
                    }
                    else
                    {
                        LogHelper.Error(string.Format("[Whiteboard] DrawLineResponseData error, the line not defined the color or width info. id = {0}, seq = {1}", data.id, data.seq));
                    }
                }
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Positions the overlay over a rectangle given in device pixels by dividing by the window
        /// DPI factor; e.g. (300, 150, 1920, 1080) at 1.5 gives Left 200, Top 100 and a 1280 by 720
        /// size. A zero width or height is ignored, and errors are logged rather than thrown. The
        /// canvas gets an explicit size because ConvertToRatioPoint divides by inkCanvas.Width and
        /// Height.
        /// </summary>
        public void SetWindowSize(System.Drawing.Rectangle rect)
        {
            try
            {
                if (rect.Width != 0 && rect.Height != 0)
                {
                    double dpi = GlobalControl.Instance.GetWindowDpi();
                    Left = rect.X / dpi;
                    Top = rect.Y / dpi;
                    this.Width = rect.Width / dpi;
                    this.Height = rect.Height / dpi;
                    inkCanvas.Width = this.Width;
                    inkCanvas.Height = this.Height;
                    UpdateLayout();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
            }
        }


        /// <summary>
        /// Turns off self-line filtering and empties the canvas.
        /// </summary>
        private void Reset()
        {
            m_ignoreSelfLine = false;
            inkCanvas.Strokes.Clear();
        }
        /// <summary>
        /// Records the request first, so a call before the toolbar exists or before the first
        /// render is applied later by OnContentRendered. Shown toolbars go 100 units below the top
        /// when the window top is negative, otherwise 100 above it but never above 100: Top 400
        /// gives 300, Top 50 gives 100, Top -20 gives 80.
        /// </summary>
        public void ShowToobar(bool show)
        {
            m_shouldShowToolbar = show;

            if(m_toolbar == null)
            {
                return;
            }

            if (show == true && IsRendered == true)
            {
                if (this.Top < 0)
                {
                    m_toolbar.Top = this.Top + 100;
                }
                else
                {
                    m_toolbar.Top = Math.Max(100, this.Top - 100);
                }
                m_toolbar.Left = this.Left;
                m_toolbar.Reset();
                m_toolbar.Show();
                m_toolbar.toast.IsOpen = true;

                // Only one timer exists at a time, so showing again while one is pending keeps the
                // earlier close time for the toast.
                if (m_timer == null)
                {
                    m_timer = new System.Threading.Timer(new TimerCallback(DispatcherTimerCallBack), this, 5000, 5000);
                }
            }
            else
            {
                m_toolbar.Hide();
            }
        }

        /// <summary>
        /// Clears local strokes and asks the SDK to clear the annotation for the meeting.
        /// </summary>
        public void ClearAnnotation()
        {
            inkCanvas.Strokes.Clear();
            NemoManager.Instance.ClearAnnotation();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the toast and timer are touched only inside the
        /// dispatcher call. Disposing the timer on its first tick turns the five-second period into
        /// a single delay.
        /// </summary>
        private void DispatcherTimerCallBack(object sender)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                m_toolbar.toast.IsOpen = false;
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }

            }));
        }

        /// <summary>
        /// Creates the toolbar once and wires its events; it is called from Window_Loaded, so
        /// ShowToobar before load only records the request.
        /// </summary>
        private void InitializeToolbar()
        {
            if (m_toolbar == null)
            {
                m_toolbar = new WhiteboardToolbar(true);

                m_toolbar.ButtonClicked += ToolbarButtonClicked;
                m_toolbar.ColorChanged += ToolbarColorChanged;
                m_toolbar.ThicknessSelected += ToolbarThicknessChanged;
            }
        }
        /// <summary>
        /// Applies the toolbar's palette colour to new ink.
        /// </summary>
        private void ToolbarColorChanged(object sender, ColorEventArgs e)
        {
            this.SetColorForInkCanvas();
        }

        /// <summary>
        /// Converts the toolbar thickness to device-independent units by dividing by the DPI
        /// factor, falling back to 1 for a non-positive factor; e.g. thickness 6 at factor 1.5
        /// gives 4. The result is held between DrawingAttributes.MinWidth and
        /// DrawingAttributes.MaxHeight. The event arguments are never read, which is why
        /// ToolbarButtonClicked can pass null.
        /// </summary>
        private void ToolbarThicknessChanged(object sender, ThicknessEventArgs type)
        {
            double ratio = CommonFunc.GetDpiFromVisual(this);
            if (ratio <= 0)
            {
                ratio = 1;
            }
            int width = m_toolbar.CurrentThickness;
            double targetValue = width / ratio;
            //目标值太小时，通过inkCanvas.DefaultDrawingAttributes.Width赋值后，实际值变成0.5.
            //这样导致下次通过赋值改变绘图属性时，第一个点是按前一次的属性来绘制的(0.5宽度显示不出来)，大于最小值，不会触发，赋值没有效果.
            //参照MSDN，如果是9个像素以下，则按最小值设置(0.84). 此时，界面上无法发现改变
            //因此，特别处理目标值过低情况
            if (targetValue < DrawingAttributes.MinWidth)
            {
                targetValue = DrawingAttributes.MinWidth;
            }//目标值太大时，通过inkCanvas.DefaultDrawingAttributes.Width赋值后，实际值改变成最大值10.
            //这样导致下次通过赋值改变绘图属性时，第一个点是按前一次的属性来绘制的，绘制图形异常，因此，需要特别处理目标值过大的情况
            else if (targetValue > DrawingAttributes.MaxHeight)
            {
                targetValue = DrawingAttributes.MaxHeight;
            }
            LogHelper.Info(string.Format("SetDrawAttributes width : {0}, ratio : {1}, targetValue : {2}", width, ratio, targetValue));
            inkCanvas.DefaultDrawingAttributes.Width = (targetValue);
            inkCanvas.DefaultDrawingAttributes.Height = (targetValue);
        }

        /// <summary>
        /// Localized label for the share type used in screenshot names; any other type contributes
        /// an empty string.
        /// </summary>
        private string shareType2Sharename(ShareType type)
        {
            switch (type)
            {
                case ShareType.Share_App:
                    return CommonFunc.GetLanguageText("ShareMultiMedia");
                case ShareType.Share_Desktop:
                    return CommonFunc.GetLanguageText("ScreenDevice");
                case ShareType.Share_Regional:
                    return CommonFunc.GetLanguageText("ShareRegional");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Switches the canvas mode for the chosen command, then loads a custom cursor for pencil,
        /// highlighter, eraser and laser; other commands keep the cursor they had.
        /// </summary>
        private void ToolbarButtonClicked(object sender, ButtonClickEventArgs e)
        {
            m_cmdType = e.CommandType;

            #region OperationType
            switch (m_cmdType)
            {
                case CommandType.Clear:
                    // The erase line is sent only by a non-sender, as an ordinary line: a
                    // four-point first batch with colour "#0" and width 2, then a one-point
                    // closing batch under a new id. The local and SDK clear below run in either
                    // case.
                    if (m_contentSending == false)
                    {
                        //Send a abnormal eraser point, ensure at least execute a erase action in other client.

                        List<Point> erasePoints = new List<Point>();
                        erasePoints.Add(new Point(0, 0));
                        erasePoints.Add(new Point(0, 5));
                        erasePoints.Add(new Point(0, 10));
                        erasePoints.Add(new Point(0, 15));

                        NemoManager.Instance.StartAnnotationDrawing("#0", 2, erasePoints, string.Empty);

                        List<Point> eraseCompleteP = new List<Point>();
                        eraseCompleteP.Add(new Point(5, 15));
                        NemoManager.Instance.ContinueAnnotationDrawing(eraseCompleteP, true, generateCurLineUUID());
                    }
                    clearButton_Click(this, null);
                    break;

                case CommandType.Eraser:
                    {
                        // Eraser input is also streamed by the mouse handlers as a line coloured
                        // with the palette white and ERASER_WIDTH.
                        SetInkCanvasBackground(false);
                        //Temporary change to erase mode, and seems like no other way to erase.
                        inkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                        EllipseStylusShape eraserShape = new EllipseStylusShape(WhiteboardToolbar.ERASER_WIDTH, WhiteboardToolbar.ERASER_WIDTH, 0);
                        inkCanvas.EraserShape = eraserShape;
                        inkCanvas.DefaultDrawingAttributes.Width = WhiteboardToolbar.ERASER_WIDTH;
                        inkCanvas.DefaultDrawingAttributes.Height = WhiteboardToolbar.ERASER_WIDTH;
                    }
                    break;
                case CommandType.Mouse:
                    // Mouse mode uses a fully transparent background, the default cursor and no
                    // editing.
                    SetInkCanvasBackground(true);
                    inkCanvas.UseCustomCursor = false;
                    inkCanvas.EditingMode = InkCanvasEditingMode.None;
                    break;
                // Laser keeps the drawing background but collects no ink; only its cursor differs.
                case CommandType.Laser:
                    SetInkCanvasBackground(false);
                    inkCanvas.EditingMode = InkCanvasEditingMode.None;
                    break;
                case CommandType.Save:
                    {
                        try
                        {
                            // The toolbar is hidden during capture so the screenshot taken from
                            // the screen does not include it. It is shown again afterwards, or
                            // in the catch when saving fails.
                            m_toolbar.Hide();
                            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
                            saveDialog.DefaultExt = "png";
                            saveDialog.Filter = "Png Files|*.png";
                            ConferenceInfo info = NemoManager.Instance.GetCallConferenceInfo();
                            string filename = "";
                            int addNumber = 1;

                            // The resource folder is created if missing so the file-exists checks
                            // and the dialog can use it.
                            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);

                            if (!System.IO.Directory.Exists(configInfo.resourcePath))
                            {
                                System.IO.Directory.CreateDirectory(configInfo.resourcePath);
                            }
                            // Default name is conference title, localized share title and
                            // share-type label plus "(n)", with characters not allowed in file
                            // names replaced by underscores and names over 100 characters cut to
                            // 99. n starts at 1 and rises while a PNG of that name exists, e.g.
                            // "(1)" and "(2)" taken gives "(3)".
                            do
                            {
                                string tempName = info.conferenceTitle + CommonFunc.GetLanguageText("ShareTitle") + shareType2Sharename(InfomationCollector.G_ShareType) + "(" + addNumber + ")";
                                tempName = Regex.Replace(tempName, @"[\\/:*?""<>|]", "_");
                                if (tempName.Length > 100)
                                {
                                    tempName = tempName.Substring(0, 99);
                                }

                                if (File.Exists(configInfo.resourcePath + "\\" + tempName + ".png"))
                                {
                                    addNumber++;
                                }
                                else
                                {
                                    filename = tempName;
                                }
                            } while (string.IsNullOrEmpty(filename));

                            saveDialog.FileName = filename;
                            saveDialog.InitialDirectory = configInfo.resourcePath;
                            // A cancelled dialog captures nothing; the toolbar is shown again
                            // either way.
                            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Converts the window bounds to device pixels for the screen copy,
                                // e.g. Left 100 at factor 1.5 is pixel 150; the image is whatever
                                // is on screen in that area, including what lies under the canvas.
                                double ratio = CommonFunc.GetDpiFromVisual(this);

                                int left = (int)(this.Left * ratio);
                                int top = (int)(this.Top * ratio);
                                int width = (int)(this.ActualWidth * ratio);
                                int height = (int)(this.ActualHeight * ratio);

                                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
                                {
                                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                                    {
                                        //Convert RectangleBounds to Rectangle
                                        g.CopyFromScreen(left, top, 0, 0,
                                            new System.Drawing.Size(width, height), System.Drawing.CopyPixelOperation.SourceCopy);

                                        bitmap.Save(saveDialog.FileName, ImageFormat.Png);
                                    }
                                }
                            }
                            m_toolbar.Show();
                        }
                        catch (Exception e1)
                        {
                            LogHelper.Error(e1.ToString());
                            m_toolbar.Show();
                        }
                    }
                    break;
                default:
                    // Pencil, highlighter and any other drawing command apply the toolbar colour
                    // and thickness and collect ink.
                    this.SetInkCanvasBackground(false);
                    this.SetColorForInkCanvas();
                    this.ToolbarThicknessChanged(this, null);
                    inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    break;
            }
            #endregion

            #region set cursor image
            string cursorUri = "";

            if (e.CommandType == CommandType.Pencil)
            {
                cursorUri = "../../image/whiteboard/cursor_pencil.cur";
            }
            else if (e.CommandType == CommandType.Highlighter)
            {
                cursorUri = "../../image/whiteboard/cursor_highlighter.cur";
            }
            else if (e.CommandType == CommandType.Eraser)
            {
                cursorUri = "../../image/whiteboard/cursor_eraser.cur";
            }
            else if (e.CommandType == CommandType.Laser)
            {
                cursorUri = "../../image/annotation/laser_cursor.cur";
            }
            if (cursorUri.Length > 0)
            {
                //Bug:In multi PID meeting content sending, set cursor will not immediately response, when you slowly draw in video calling area.
                //     Seems like a strange .NET bug? Here just temporary use a gesture LOL(means fast draw).
                var curs = new Cursor(System.Windows.Application.GetResourceStream(new Uri(cursorUri, UriKind.Relative)).Stream);
                inkCanvas.Cursor = curs;
                inkCanvas.UseCustomCursor = true;
            }
            #endregion
        }

        /// <summary>
        /// Non-mouse modes get white at 1% opacity, barely visible over the shared content.
        /// </summary>
        private void SetInkCanvasBackground(bool isTransparent)
        {
            LogHelper.Info(string.Format("set annotation background transparent : {0}", isTransparent));
            if (isTransparent)
            {
                inkCanvas.Background = Brushes.Transparent;
            }
            else
            {
                SolidColorBrush __backgroundColor = new SolidColorBrush(Colors.White);
                __backgroundColor.Opacity = 0.01;
                inkCanvas.Background = __backgroundColor;
            }
        }

        /// <summary>
        /// Finishes a local ink line when not sending. The new stroke is stored under a fresh line
        /// id; unless it carries the server-line tag, stylus points are walked from the last one
        /// backwards (index 0 is never visited) and up to four points more than 3 units apart are
        /// sent as the closing batch under that same id, in reverse drawing order. m_firstSended is
        /// reset so the next line starts with StartAnnotationDrawing.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (this.m_contentSending == false)
            {
                m_UUID2Stroke.Add(generateCurLineUUID(), e.Stroke);

                if (e.Stroke.ContainsPropertyData(m_linePropertyid) == false)
                {
                    if (this.inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                    {
                        List<Point> drawPoints = new List<Point>();
                        var strokePoints = e.Stroke.StylusPoints;
                        for (int i = strokePoints.Count - 1; i > 0; i--)
                        {
                            Point sendPoint = ConvertToRatioPoint(new Point(strokePoints[i].X, strokePoints[i].Y));
                            if (drawPoints.Count == 0)
                            {
                                drawPoints.Add(sendPoint);
                            }
                            else
                            {
                                if (IsDistanceMatched(sendPoint, drawPoints[drawPoints.Count - 1]))
                                {
                                    drawPoints.Add(sendPoint);
                                }
                            }

                            if (drawPoints.Count >= 4)
                                break;
                        }

                        NemoManager.Instance.ContinueAnnotationDrawing(drawPoints, true, m_curLineUUID);
                        this.m_firstSended = false;
                        this.m_ignoreSelfLine = true;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new pending list at the press position in 0–1000 units; skipped in Mouse mode.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && m_cmdType != CommandType.Mouse)
            {
                m_drawingPointList.Clear();
                Point pt = e.GetPosition(this.inkCanvas);
                Point ptRatio = ConvertToRatioPoint(pt);
                m_drawingPointList.Add(ptRatio);
            }
        }
        /// <summary>
        /// Streams local ink or erase input while the left button is held and this client is not
        /// the sender. A move is kept only when it lies more than 3 units from the last kept point
        /// on either axis, e.g. (100, 100) to (102, 104) is kept because Y changed by 4. Every
        /// fourth kept point flushes the list: the first flush of a line sends colour and width,
        /// later flushes continue the line without closing it.
        /// </summary>
        private void inkCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.m_contentSending == false && e.LeftButton == MouseButtonState.Pressed && m_cmdType != CommandType.Mouse)
            {
                if (inkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint || inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                {
                    Point orginalPoint = e.GetPosition(this.inkCanvas);
                    Point pt = ConvertToRatioPoint(orginalPoint);
                    if (m_drawingPointList.Count == 0)
                    {
                        m_drawingPointList.Add(pt);
                    }
                    else
                    {
                        if (IsDistanceMatched(pt, m_drawingPointList[m_drawingPointList.Count - 1]))
                        {
                            m_drawingPointList.Add(pt);
                        }
                    }

                    if (m_drawingPointList.Count >= 4)
                    {
                        // The batch is a separate list, so the Clear below leaves it intact.
                        List<Point> _drawingPointList = new List<Point>();
                        _drawingPointList.AddRange(m_drawingPointList);
                        m_drawingPointList.Clear();
                        if (m_firstSended == false)
                        {
                            string colorRGBAString = string.Empty;
                            if (inkCanvas.EditingMode == InkCanvasEditingMode.Ink)
                            {
                                colorRGBAString = this.ConvertToRGBAColorString(inkCanvas.DefaultDrawingAttributes.Color);
                            }
                            else if (inkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
                            {
                                colorRGBAString = WhiteboardToolbar.ColorType2ColorData[WhiteboardColorType.White].RgbaStr;
                            }
                            Int32 width = inkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint ? (int)WhiteboardToolbar.ERASER_WIDTH : m_toolbar.CurrentThickness;
                            NemoManager.Instance.StartAnnotationDrawing(colorRGBAString, width, _drawingPointList, string.Empty);
                            m_firstSended = true;
                        }
                        else
                        {
                            NemoManager.Instance.ContinueAnnotationDrawing(_drawingPointList, false, string.Empty);
                        }

                        m_ignoreSelfLine = true;
                    }
                }
            }

            // Runs on every move, whatever the mode or sending state.
            Win32Api.ShowCursor(true);
        }
        /// <summary>
        /// Closes a local erase line: pending points plus the release position go out as the final
        /// batch under a new line id. Ink lines are closed by inkCanvas_StrokeCollected instead.
        /// </summary>
        private void inkCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //EraseByStroke is not completement support, so draw & erase stroke is the whole ink canvas operation 
            if (this.m_contentSending == false && inkCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
            {
                List<Point> drawingPointList = new List<Point>();
                drawingPointList.AddRange(m_drawingPointList);
                var curPoint = e.GetPosition(this.inkCanvas);
                Point curPointRatio = ConvertToRatioPoint(curPoint);
                drawingPointList.Add(curPointRatio);
                NemoManager.Instance.ContinueAnnotationDrawing(drawingPointList, true, generateCurLineUUID());
                m_drawingPointList.Clear();
                this.m_firstSended = false;
            }
        }

        /// <summary>
        /// Creates a 32-character hexadecimal id (Guid "N" format, no hyphens) and keeps it in
        /// m_curLineUUID for the caller and inkCanvas_StrokeCollected.
        /// </summary>
        private string generateCurLineUUID()
        {
            m_curLineUUID = Guid.NewGuid().ToString("N");
            return m_curLineUUID;
        }
        /// <summary>
        /// Applies a remote erase: points go from 0–1000 units to canvas pixels, each stroke is cut
        /// by an ellipse of the given width moved along them, and the surviving pieces replace the
        /// whole stroke collection. Strokes erased entirely produce no pieces and disappear.
        /// </summary>
        private void EraseLineByPointsFromServer(SDKWhiteboardPoint[] points, Double eraserWidth)
        {
            List<Point> eraserPoints = new List<Point>();
            foreach (var point in points)
            {
                Point pt = ConvertToCanvasPoint(new Point(point.x, point.y));
                eraserPoints.Add(pt);
            }

            StrokeCollection resultCollection = new StrokeCollection();
            EllipseStylusShape eraser = new EllipseStylusShape(eraserWidth, eraserWidth);

            foreach (Stroke inkCanvasStroke in inkCanvas.Strokes)
            {
                StrokeCollection strokeCollection = inkCanvasStroke.GetEraseResult(eraserPoints, eraser);

                if (strokeCollection.Count > 0)
                {
                    resultCollection.Add(strokeCollection);
                }
            }
            inkCanvas.Strokes = resultCollection;

        }
        /// <summary>
        /// Draws a remote line: if a stroke tagged with the same line id (ignoring case) exists,
        /// the new points are appended to it; otherwise a stroke is built from a clone of the
        /// cached attributes and tagged with the id. The caller must have cached attributes for
        /// lineId, because m_lines is indexed directly.
        /// </summary>
        private void DrawLineByPointsFromServer(SDKWhiteboardPoint[] points, string lineId)
        {
            StylusPointCollection stylusPoints = new StylusPointCollection();
            foreach (var point in points)
            {
                Point pt = ConvertToCanvasPoint(new Point(point.x, point.y));
                stylusPoints.Add(new StylusPoint(pt.X, pt.Y));
            }
            bool alreadyExisted = false;
            //First we search stroke which uid and line seq equal
            foreach (var itr in inkCanvas.Strokes)
            {
                if (itr.ContainsPropertyData(m_linePropertyid) == true)
                {
                    object value = itr.GetPropertyData(m_linePropertyid);
                    if (value != null && value.ToString().Equals(lineId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        itr.StylusPoints.Add(stylusPoints);
                        alreadyExisted = true;
                        break;
                    }
                }
            }

            if (alreadyExisted == false)
            {
                // A copy of the stored DrawingAttributes, so dividing its width here leaves the
                // entry in m_lines unchanged.
                DrawingAttributes drawingAtt = m_lines[lineId].Clone();
                // Width and height are divided by a factor: when not sending, the scaling between
                // the annotation's original size and the sender's video control (1 if no control
                // is found); when sending, the window DPI factor, e.g. width 6 at 1.5 becomes 4.
                double ratio = 1;
                VideoControl videoControl = GlobalControl.G_MeetingWindow.GetVideoControl(InfomationCollector.Content.ContentSenderPid);
                if (videoControl != null)
                {
                   double originWidth = InfomationCollector.G_AnnotationWidth;
                   double originnHeight = InfomationCollector.G_AnnotationHeight;

                   double currWidth = videoControl.ActualWidth;
                   double currHeight = videoControl.ActualHeight;
                   ratio = CommonFunc.ScalingRatio(originWidth, originnHeight, currWidth, currHeight);
                }

                LogHelper.Info(string.Format("DrawLineByPointsFromServer ratio : {0}, IsContentSending : {1}", ratio, m_contentSending));
                //In multi pid connecting, refresh window will cause ink canvas layout dislocate in sharing side, so here need smaller the line count.
                if (m_contentSending == false)
                {
                    drawingAtt.Width = drawingAtt.Width / ratio;
                    drawingAtt.Height = drawingAtt.Height / ratio;
                }
                else
                {
                    ratio = CommonFunc.GetDpiFromVisual(this);
                    LogHelper.Info(string.Format("DrawLineByPointsFromServer ratio : {0}", ratio));
                    drawingAtt.Width = drawingAtt.Width / ratio;
                    drawingAtt.Height = drawingAtt.Height / ratio;
                }

                Stroke stroke = new Stroke(stylusPoints, drawingAtt);
                stroke.AddPropertyData(m_linePropertyid, lineId);
                inkCanvas.Strokes.Add(stroke);
            }
        }
        /// <summary>
        /// Copies the toolbar colour to new ink; None leaves the current colour.
        /// </summary>
        private void SetColorForInkCanvas()
        {
            WhiteboardColorType currentColorType = m_toolbar.CurrentColor;
            if (currentColorType != WhiteboardColorType.None)
            {
                inkCanvas.DefaultDrawingAttributes.Color = WhiteboardToolbar.ColorType2ColorData[currentColorType].Color;
            }
        }
        /// <summary>
        /// Closes the toolbar and unsubscribes from SDK callbacks so the closed window stops
        /// receiving annotation events.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (m_toolbar != null)
            {
                m_toolbar.Close();
            }
            NemoManager.Instance.Callback.AnnotationLineRecvedEvent -= new AnnotationLineRecvedHandler(this.onAnnotationNotifyLineRecved);
            NemoManager.Instance.Callback.AnnotationLineDrawedEvent -= new AnnotationLineDrawedHandler(this.onAnnotationLineDrawed);
            NemoManager.Instance.Callback.AnnotationLineClearedEvent -= new AnnotationLineClearedHandler(this.onWhiteboardAllLinesCleared);
        }

        /// <summary>
        /// Marks the window rendered, brings it forward by toggling Topmost when it is not already
        /// topmost, makes it the toolbar's owner, and shows the toolbar if ShowToobar asked
        /// earlier, using the same placement rule.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            IsRendered = true;
            if (Topmost == false)
            {
                Topmost = true;
                Topmost = false;
            }
            if (m_toolbar != null)
            {
                m_toolbar.Owner = this;
                if (m_shouldShowToolbar)
                {
                    if (this.Top < 0)
                    {
                        m_toolbar.Top = this.Top + 100;
                    }
                    else
                    {
                        m_toolbar.Top = Math.Max(100, this.Top - 100);
                    }
                    m_toolbar.Left = this.Left;
                    m_toolbar.Show();
                }
            }
        }

        /// <summary>
        /// Stops the toast timer and sets IsClosed, which ends the window-tracking loop from
        /// Window_Loaded at its next check.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
            IsClosed = true;
            LogHelper.Info("AnnotationWindow closed");
        }

        #region Private Function

        /// <summary>
        /// Key for a remote line, e.g. "u1@DESK" and 7 give "u1@DESK&amp;seq=7"; used for m_lines
        /// and the stroke property tag.
        /// </summary>
        private String GetLineId(string uid, Int32 lineSeq)
        {
            return uid + "&" + "seq=" + lineSeq;
        }
        /// <summary>
        /// Caches fresh attributes for the line, replacing any earlier entry; FitToCurve is off so
        /// strokes are not smoothed into curves.
        /// </summary>
        private void UpdateLineDrawingAttributeDict(string lineId, string definedColorStr, int definedWidth)
        {
            DrawingAttributes drawingAttributes = new DrawingAttributes();
            drawingAttributes.Color = this.ConvertToColor(definedColorStr);
            drawingAttributes.Width = definedWidth;
            drawingAttributes.Height = definedWidth;
            drawingAttributes.FitToCurve = false;
            if (m_lines.ContainsKey(lineId))
            {
                m_lines[lineId] = drawingAttributes;
            }
            else
            {
                m_lines.Add(lineId, drawingAttributes);
            }
        }
        #endregion

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            this.ClearAnnotation();
        }

        /// <summary>
        /// Looks up an application resource as text; FindResource throws when the key is missing.
        /// </summary>
        private string GetStringFromResource(string stringId)
        {
            return Application.Current.FindResource(stringId).ToString();
        }

        /// <summary>
        /// True when the points differ by more than 3 units on X or Y; differences of 3 or less on
        /// both axes return false.
        /// </summary>
        private bool IsDistanceMatched(Point srcPoint, Point targetPoint)
        {
            bool matched = false;
            double diffX = srcPoint.X - targetPoint.X;
            double diffY = srcPoint.Y - targetPoint.Y;
            if (diffX > 3 || diffX < -3 || diffY > 3 || diffY < -3)
            {
                matched = true;
            }
            return matched;
        }

        /// <summary>
        /// Reverse lookup of a colour in the toolbar palette; a colour not in the palette gives an
        /// empty string.
        /// </summary>
        private string ConvertToRGBAColorString(Color color)
        {
            string retStr = "";
            foreach (var itr in WhiteboardToolbar.ColorType2ColorData)
            {
                if (itr.Value.Color == color)
                {
                    retStr = itr.Value.RgbaStr;
                    break;
                }
            }

            return retStr;
        }

        /// <summary>
        /// Maps an incoming colour string to a Color. A string made only of "#" and zeros, e.g.
        /// "#000000", is looked up as "#0"; any other string is looked up unchanged in the palette
        /// by RgbaStr.
        /// </summary>
        private Color ConvertToColor(string rgbaStr)
        {
            Color retColor = new Color();
            bool found = false;
            string colorStr = rgbaStr.Replace("0", "");
            if (colorStr.Equals("#"))
            {
                colorStr = "#0";
            }
            else
            {
                colorStr = rgbaStr;
            }
            foreach (var itr in WhiteboardToolbar.ColorType2ColorData)
            {
                if (itr.Value.RgbaStr == colorStr)
                {
                    retColor = itr.Value.Color;
                    found = true;
                    break;
                }
            }

            // Not in the palette: the string is parsed with ColorTranslator.FromHtml and its
            // channels rotated, since Color.FromArgb takes alpha, red, green, blue; parsed B
            // becomes alpha, A red, R green and G blue.
            if (found == false)
            {
                System.Drawing.Color dc = System.Drawing.ColorTranslator.FromHtml(rgbaStr);
                retColor = Color.FromArgb(dc.B, dc.A, dc.R, dc.G);
            }

            return retColor;
        }

        /// <summary>
        /// Canvas pixels to 0–1000 units of the Width and Height set by SetWindowSize; e.g. X 200
        /// on an 800-wide canvas is 250.
        /// </summary>
        private Point ConvertToRatioPoint(Point point)
        {
            return new Point(point.X * 1000 / (this.inkCanvas.Width), point.Y * 1000 / (this.inkCanvas.Height));
        }
        /// <summary>
        /// Inverse of ConvertToRatioPoint using the rendered size: 250 on an 800-wide canvas is
        /// 200.
        /// </summary>
        private Point ConvertToCanvasPoint(Point point)
        {
            return new Point(point.X * this.inkCanvas.ActualWidth * 1.0f / 1000, point.Y * this.inkCanvas.ActualHeight * 1.0f / 1000);
        }
        /// <summary>
        /// Converts a width from 0–1000 units to pixels using the canvas width only.
        /// </summary>
        private double ConvertToCanvasValue(double width)
        {
            return width * this.inkCanvas.ActualWidth * 1.0f / 1000;
        }

        /// <summary>
        /// Sets up the window after load. The handle is registered with the SDK's app-sharing
        /// capture calls, and the sending flag is read once from the global share state, so a later
        /// change of state is not picked up. The toolbar is created here and the input handlers are
        /// attached last.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("AnnotationWindow loaded");

            WindowInteropHelper helper = new WindowInteropHelper(this);
            NemoManager.Instance.AppSharingIgnoreCoveredWindow(helper.Handle, true);
            NemoManager.Instance.SetNotIgnoreCaptureWnd(helper.Handle);

            m_contentSending = (InfomationCollector.G_ContentState == SDKShareState.CONTENT_SHARING);
            if (m_contentSending == true && InfomationCollector.G_ShareType == ShareType.Share_App)
            {
                // Polling loop for application sharing: waits 200 ms first and 2 s after that, and
                // while the window is visible posts a read of the shared application's window
                // rectangle to the UI thread; a rectangle that differs from the last one resizes
                // the overlay. It exits once IsClosed is true.
                Task task = new Task(() =>
                {
                    bool isFirstLoop = false;
                    while (this.IsClosed == false)//Only use one loop, for GetWindowRect function execute too slow. so we need to cut down it.
                    {
                        if (!isFirstLoop)
                        {
                            isFirstLoop = true;
                            Thread.Sleep(200);
                        }
                        else
                        {
                            Thread.Sleep(2000);
                        }

                        if (this.Dispatcher.Invoke(() => this.Visibility) == Visibility.Visible)
                        {
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                lock (m_tempRcLock)
                                {

                                    // An all-zero rectangle has zero width, which SetWindowSize
                                    // ignores.
                                    Win32Api.RECT rc = new Win32Api.RECT();
                                    rc.Left = 0;
                                    rc.Right = 0;
                                    rc.Top = 0;
                                    rc.Bottom = 0;
                                    Win32Api.GetWindowRect(InfomationCollector.G_SharingAppHwnd, ref rc);
                                    if (rc.Left != m_tempRc.Left || rc.Top != m_tempRc.Top || rc.Right != m_tempRc.Right || rc.Bottom != m_tempRc.Bottom)
                                    {
                                        System.Drawing.Rectangle tempRect = new System.Drawing.Rectangle(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top);
                                        LogHelper.Info("set window size in loop");
                                        this.SetWindowSize(tempRect);
                                    }

                                    m_tempRc = rc;
                                }

                            }));
                        }
                    }
                });
                task.Start();
            }
            InitializeToolbar();
            #region shared & initialize main window logic

            // Desktop and other share types keep the overlay topmost; regional sharing makes the
            // region window its owner and stays topmost; application sharing makes the shared
            // application its owner and brings the overlay forward only once; a non-sender is
            // owned by the meeting window.
            if (m_contentSending == true)
            {
                if (InfomationCollector.G_ShareType != ShareType.Share_App && InfomationCollector.G_ShareType != ShareType.Share_Regional)
                {
                    Topmost = true;
                }
                else
                {
                    WindowInteropHelper helperOfAnnoationWindow = new WindowInteropHelper(this);
                    if (InfomationCollector.G_ShareType == ShareType.Share_Regional)
                    {
                        var handle = GlobalControl.Instance.GetRegionWindowHwnd();
                        helperOfAnnoationWindow.Owner = handle;
                        Topmost = true;
                    }
                    else
                    {
                        helperOfAnnoationWindow.Owner = InfomationCollector.G_SharingAppHwnd;
                        Topmost = true;
                        Topmost = false;
                    }
                }
            }
            else
            {
                Owner = GlobalControl.G_MeetingWindow;
                Topmost = false;
            }
            #endregion

            #region Init cursor
            // Pen cursor unless the current command is Mouse, in which case editing is turned off.
            if (m_cmdType != CommandType.Mouse)
            {
                inkCanvas.Cursor = Cursors.Pen;
                inkCanvas.UseCustomCursor = true;
            }
            else
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.None;
            }
            #endregion

            // Handlers are attached only here, so canvas input before load is not captured or
            // sent.
            inkCanvas.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(inkCanvas_PreviewMouseLeftButtonDown);
            inkCanvas.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(inkCanvas_PreviewMouseMove);
            inkCanvas.StrokeCollected += new System.Windows.Controls.InkCanvasStrokeCollectedEventHandler(inkCanvas_StrokeCollected);
            inkCanvas.PreviewMouseLeftButtonUp += inkCanvas_PreviewMouseLeftButtonUp;

        }

        /// <summary>
        /// Makes the next local batch start a new line through StartAnnotationDrawing.
        /// </summary>
        public void ReStartAnnotation()
        {
            m_firstSended = false;
        }

    }

}
