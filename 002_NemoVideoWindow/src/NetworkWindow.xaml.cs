/*
 * Shows live call statistics in three grids that are rebuilt every two seconds. A thread-pool
 * timer started in the constructor fires TimerCallback, which marshals onto the UI thread and asks
 * NemoManager for a statistics snapshot. From that snapshot it rewrites the local network table
 * (networkOfMine), the shared-content table (networkOfContent) and the per-participant stream
 * table (networkOfPart). If no snapshot is available, the same three tables are filled with
 * placeholder values instead. The window also registers its watermark with GlobalControl for as
 * long as it is open, and it stops the timer when it closes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Threading;
using System.Drawing.Imaging;
using System.Security.Principal;

namespace NemoVideoWindow
{    
    /// <summary>
    /// NetworkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkWindow : Window
    {
        /// <summary>
        /// Drives the periodic refresh; it is created in the constructor and disposed and set to
        /// null in OnClosing.
        /// </summary>
        System.Threading.Timer m_timer;
        /// <summary>
        /// The watermark is added to GlobalControl's list here and removed in the Closed handler,
        /// so the registration lasts exactly as long as the window.
        /// </summary>
        public NetworkWindow(AppInfo appinfo)
        {
            InitializeComponent();
            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
            // A due time of 0 fires the first refresh at once, and the period of 2000 ms repeats
            // it. The callback runs on a thread-pool thread, not the UI thread.
            m_timer = new System.Threading.Timer(TimerCallback, this, 0, 2000);
        }
      
        /// <summary>
        /// Turns an exact "0" into "----" so that zero readings appear as blank, and returns any
        /// other text unchanged. For example, "0" becomes "----", "1500" stays "1500", and "0.0"
        /// also stays as it is because only the exact string is matched.
        /// </summary>
        private string DeZeroMethod(string strValue)
        {
            if (strValue == "0")
            {
                return "----";
            }
            else
            {
                return strValue;
            }
        }

        /// <summary>
        /// Creates one styled TextBlock at the given cell of the grid. The style name must match a
        /// resource that FindResource can reach from this window. Both titles and values go through
        /// this method, so every table is built one cell at a time.
        /// </summary>
        private void AddItem(Grid grid, string style, string content, int col, int row)
        {
            // A row definition is added for every cell, not once per row.
            grid.RowDefinitions.Add(new RowDefinition());
            TextBlock text = new TextBlock();
            text.Style = this.FindResource(style) as Style;
            text.Text = content;
            Grid.SetRow(text, row);
            Grid.SetColumn(text, col);
            grid.Children.Add(text);
        }

        /// <summary>
        /// Rebuilds all three tables from scratch on each tick. Each grid's rows and children are
        /// cleared first and then recreated, so nothing from the previous snapshot survives. Row 0
        /// of each table always holds the localized column titles.
        /// </summary>
        private void TimerCallback(object sender)
        {
            // The grids belong to the UI thread, so all reads of the statistics and all grid
            // changes run inside Dispatcher.Invoke. Invoke is synchronous, so the timer thread
            // waits until the rebuild finishes.
            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                NemoSDK.SDKStatistics statistics = NemoManager.Instance.GetStatistics();
                // A null snapshot sends control to the placeholder branch below instead.
                if (statistics != null)
                {
                    // Local network table: a Send row and a Receive row. Only the bandwidth column
                    // goes through DeZeroMethod. Loss, rtt and jitter print their raw value, so a
                    // zero shows as "0".
                    networkOfMine.RowDefinitions.Clear();
                    networkOfMine.Children.Clear();
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("PipeName"), 0, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkBandWidth"), 1, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkPackageLossRate"), 2, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkRtt"), 3, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkJitter"), 4, 0);
                    AddItem(networkOfMine, "firstCell", CommonFunc.GetLanguageText("Send"), 0, 1);
                    AddItem(networkOfMine, "otherCell", DeZeroMethod(statistics.networkInfo.txDetectBw.ToString()), 1, 1);
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.txLost.ToString(), 2, 1);
                    // rtt has no separate send and receive fields, so the same value appears in
                    // both rows.
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.rtt.ToString(), 3, 1);
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.txJitter.ToString(), 4, 1);
                    AddItem(networkOfMine, "firstCell", CommonFunc.GetLanguageText("Receive"), 0, 2);
                    AddItem(networkOfMine, "otherCell", DeZeroMethod(statistics.networkInfo.rxDetectBw.ToString()), 1, 2);
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.rxLost.ToString(), 2, 2);
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.rtt.ToString(), 3, 2);
                    AddItem(networkOfMine, "otherCell", statistics.networkInfo.rxJitter.ToString(), 4, 2);


                    networkOfContent.RowDefinitions.Clear();
                    networkOfContent.Children.Clear();
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("PipeName"), 0, 0);
                    AddItem(networkOfContent, "titleCell", "Codec", 1, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("ResolutionRatio"), 2, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("FrameNumber"), 3, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("Bitrate"), 4, 0);

                    // If content is null, only the title row of this table is drawn.
                    if (statistics.content != null)
                    {
                        // firstRow counts data rows starting just under the title row, and it
                        // advances once per stream.
                        int firstRow = 1;
                        // Only one direction is listed: when there are send streams, the receive
                        // streams are skipped because of the else-if. Receive rows appear only
                        // when there is nothing to send.
                        if (statistics.content.videoTxInfo != null && statistics.content.videoTxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.content.videoTxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.VideoTxInfo info = statistics.content.videoTxInfo[i];
                                AddItem(networkOfContent, "firstCell", CommonFunc.GetLanguageText("VideoSend"), 0, firstRow);
                                AddItem(networkOfContent, "otherCell", info.codecType, 1, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.resolution), 2, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.frameRate.ToString()), 3, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.actBw.ToString()), 4, firstRow);
                                firstRow++;
                            }

                        }
                        else if (statistics.content.videoRxInfo != null && statistics.content.videoRxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.content.videoRxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.VideoRxInfo info = statistics.content.videoRxInfo[i];
                                AddItem(networkOfContent, "firstCell", CommonFunc.GetLanguageText("VideoReceive"), 0, firstRow);
                                AddItem(networkOfContent, "otherCell", info.codecType, 1, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.resolution), 2, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.frameRate.ToString()), 3, firstRow);
                                AddItem(networkOfContent, "otherCell", DeZeroMethod(info.actBw.ToString()), 4, firstRow);
                                firstRow++;
                            }

                        }
                        else
                        {
                            // When content exists but has neither send nor receive streams, one
                            // row of dashes keeps the table from looking empty.
                            AddItem(networkOfContent, "firstCell", "----", 0, firstRow);
                            AddItem(networkOfContent, "otherCell", "----", 1, firstRow);
                            AddItem(networkOfContent, "otherCell", "----", 2, firstRow);
                            AddItem(networkOfContent, "otherCell", "----", 3, firstRow);
                            AddItem(networkOfContent, "otherCell", "----", 4, firstRow);
                        }
                    }


                    networkOfPart.RowDefinitions.Clear();
                    networkOfPart.Children.Clear();
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("ParticipantName"), 0, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("PipeName"), 1, 0);
                    AddItem(networkOfPart, "titleCell", "Codec", 2, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("ResolutionRatio"), 3, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("FrameNumber"), 4, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("Bitrate"), 5, 0);
                    // If people is null, the participant table keeps only its title row.
                    if (statistics.people != null)
                    {
                        // The four stream kinds below are independent ifs that share one firstRow,
                        // so their rows stack in this order: audio send, audio receive, video
                        // send, video receive. For example, 1 audio send and 2 audio receive
                        // streams fill rows 1 to 3, and the first video send stream lands on row
                        // 4.
                        int firstRow = 1;
                        // Audio rows have no resolution or frame rate, so those two columns are
                        // fixed at "----".
                        if (statistics.people.audioTxInfo != null && statistics.people.audioTxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.people.audioTxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.AudioInfo info = statistics.people.audioTxInfo[i];
                                AddItem(networkOfPart, "firstCell", CommonFunc.GetLanguageText("Local"), 0, firstRow);
                                AddItem(networkOfPart, "otherCell", CommonFunc.GetLanguageText("AudioSend"), 1, firstRow);
                                AddItem(networkOfPart, "otherCell", info.codecType, 2, firstRow);
                                AddItem(networkOfPart, "otherCell", "----", 3, firstRow);
                                AddItem(networkOfPart, "otherCell", "----", 4, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.actBw.ToString()), 5, firstRow);
                                firstRow++;
                            }
                        }

                        // Received streams are labeled with the sender's disName, while sent
                        // streams use the localized "Local" text.
                        if (statistics.people.audioRxInfo != null && statistics.people.audioRxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.people.audioRxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.AudioInfo info = statistics.people.audioRxInfo[i];
                                AddItem(networkOfPart, "firstCell", info.disName, 0, firstRow);
                                AddItem(networkOfPart, "otherCell", CommonFunc.GetLanguageText("AudioReceive"), 1, firstRow);
                                AddItem(networkOfPart, "otherCell", info.codecType, 2, firstRow);
                                AddItem(networkOfPart, "otherCell", "----", 3, firstRow);
                                AddItem(networkOfPart, "otherCell", "----", 4, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.actBw.ToString()), 5, firstRow);
                                firstRow++;
                            }
                        }

                        // Video rows fill every column, and resolution, frame rate and bitrate all
                        // pass through DeZeroMethod.
                        if (statistics.people.videoTxInfo != null && statistics.people.videoTxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.people.videoTxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.VideoTxInfo info = statistics.people.videoTxInfo[i];
                                AddItem(networkOfPart, "firstCell", CommonFunc.GetLanguageText("Local"), 0, firstRow);
                                AddItem(networkOfPart, "otherCell", CommonFunc.GetLanguageText("VideoSend"), 1, firstRow);
                                AddItem(networkOfPart, "otherCell", info.codecType, 2, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.resolution), 3, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.frameRate.ToString()), 4, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.actBw.ToString()), 5, firstRow);
                                firstRow++;
                            }
                        }

                        if (statistics.people.videoRxInfo != null && statistics.people.videoRxInfo.Length > 0)
                        {
                            for (int i = 0; i < statistics.people.videoRxInfo.Length; i++)
                            {
                                NemoSDK.SDKStatistics.VideoRxInfo info = statistics.people.videoRxInfo[i];
                                AddItem(networkOfPart, "firstCell", info.disName, 0, firstRow);
                                AddItem(networkOfPart, "otherCell", CommonFunc.GetLanguageText("VideoReceive"), 1, firstRow);
                                AddItem(networkOfPart, "otherCell", info.codecType, 2, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.resolution), 3, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.frameRate.ToString()), 4, firstRow);
                                AddItem(networkOfPart, "otherCell", DeZeroMethod(info.actBw.ToString()), 5, firstRow);
                                firstRow++;
                            }
                        }
                    }
                }
                else
                {
                    // Placeholder tables with the same layout as the live ones. Here the bandwidth
                    // shows "----" through DeZeroMethod, while the other local values show "0".
                    networkOfMine.RowDefinitions.Clear();
                    networkOfMine.Children.Clear();
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("PipeName"), 0, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkBandWidth"), 1, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkPackageLossRate"), 2, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkRtt"), 3, 0);
                    AddItem(networkOfMine, "titleCell", CommonFunc.GetLanguageText("NetworkJitter"), 4, 0);
                    AddItem(networkOfMine, "firstCell", CommonFunc.GetLanguageText("Send"), 0, 1);
                    AddItem(networkOfMine, "otherCell", DeZeroMethod("0"), 1, 1);
                    AddItem(networkOfMine, "otherCell", "0", 2, 1);
                    AddItem(networkOfMine, "otherCell", "0", 3, 1);
                    AddItem(networkOfMine, "otherCell", "0", 4, 1);
                    AddItem(networkOfMine, "firstCell", CommonFunc.GetLanguageText("Receive"), 0, 2);
                    AddItem(networkOfMine, "otherCell", DeZeroMethod("0"), 1, 2);
                    AddItem(networkOfMine, "otherCell", "0", 2, 2);
                    AddItem(networkOfMine, "otherCell", "0", 3, 2);
                    AddItem(networkOfMine, "otherCell", "0", 4, 2);


                    networkOfContent.RowDefinitions.Clear();
                    networkOfContent.Children.Clear();
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("PipeName"), 0, 0);
                    AddItem(networkOfContent, "titleCell", "Codec", 1, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("ResolutionRatio"), 2, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("FrameNumber"), 3, 0);
                    AddItem(networkOfContent, "titleCell", CommonFunc.GetLanguageText("Bitrate"), 4, 0);
                    // Exactly one dash row is shown under the content titles, whatever streams
                    // existed before.
                    AddItem(networkOfContent, "firstCell", "----", 0, 1);
                    AddItem(networkOfContent, "otherCell", "----", 1, 1);
                    AddItem(networkOfContent, "otherCell", "----", 2, 1);
                    AddItem(networkOfContent, "otherCell", "----", 3, 1);
                    AddItem(networkOfContent, "otherCell", "----", 4, 1);

                    networkOfPart.RowDefinitions.Clear();
                    networkOfPart.Children.Clear();
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("ParticipantName"), 0, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("PipeName"), 1, 0);
                    AddItem(networkOfPart, "titleCell", "Codec", 2, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("ResolutionRatio"), 3, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("FrameNumber"), 4, 0);
                    AddItem(networkOfPart, "titleCell", CommonFunc.GetLanguageText("Bitrate"), 5, 0);

                    // The participant table gets one dash row covering all six columns.
                    AddItem(networkOfPart, "firstCell", "----", 0, 1);
                    AddItem(networkOfPart, "otherCell", "----", 1, 1);
                    AddItem(networkOfPart, "otherCell", "----", 2, 1);
                    AddItem(networkOfPart, "otherCell", "----", 3, 1);
                    AddItem(networkOfPart, "otherCell", "----", 4, 1);
                    AddItem(networkOfPart, "otherCell", "----", 5, 1);
                }
            }));
        }

        /// <summary>
        /// Disposing the timer here stops further ticks from being scheduled once the window begins
        /// closing.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
        }
        /// <summary>
        /// SystemCommands.CloseWindow goes through the normal closing path, so OnClosing still runs
        /// and disposes the timer.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }
        /// <summary>
        /// Holding the left button while moving over the border starts a window drag; DragMove
        /// returns only when the button is released.
        /// </summary>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }

}
