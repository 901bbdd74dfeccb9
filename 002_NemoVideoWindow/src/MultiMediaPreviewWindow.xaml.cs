/*
 * Drives a media-file sharing preview: a playlist held in the shared InfomationCollector lists,
 * transport controls, and a companion window (m_contentWindow) that shows the video and is kept at
 * this window's position and size. User actions pick G_CurrentMediaSharingItem and call PlayMedia,
 * which checks the file and asks NemoManager to prepare it. The SDK then reports back through
 * OnMultiMedia: its Prepared event starts playback, its Started event attaches the video element,
 * and its Completion or Error event calls PlayNext. PlayNext chooses the following item from
 * m_repeatType, and RandomPlay tracks which indices it has already used. Closing the window clears
 * the shared list, stops and releases the media, and detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NemoSDK;

namespace NemoVideoWindow
{
    public partial class MultiMediaPreviewWindow : Window
    {
        //媒体文件播放信息
        private long m_mediaDueation = 0;
        /// <summary>
        /// Video element taken from the SDK on each Started event and placed into the content
        /// window's right pane; it is not set when the file has no video.
        /// </summary>
        private FrameworkElement m_mediaControl = null;
        /// <summary>
        /// Both flags are set from each Prepared event: audio-only shows the audio panel instead of
        /// video, and video-only skips every volume call to the SDK.
        /// </summary>
        private bool m_isAudioOnly = false;
        private bool m_isVideoOnly = false;
        /// <summary>
        /// True while the left button is down on the progress slider, so position events stop
        /// moving the thumb the user is dragging.
        /// </summary>
        private bool m_isProcessMouseDown = false;
        /// <summary>
        /// Slider value to restore when mute is turned off; starts at 50 on the 0–100 volume scale.
        /// </summary>
        private double m_unmuteVolume = 50.0;
        /// <summary>
        /// Indices of G_MultiMediaSharingList already chosen in the current random round; used only
        /// by RandomPlay.
        /// </summary>
        private HashSet<int> m_playedIndices = new HashSet<int>();
        private Random rdm = new Random();

        /// <summary>
        /// Decides what PlayNext does when a file ends or Next is pressed; starts as list mode,
        /// which stops after the last item.
        /// </summary>
        private PlayRepeatType m_repeatType = PlayRepeatType.PlayRepeatTypeList;

        /// <summary>
        /// Companion window that holds the video output and left border; this window moves, sizes,
        /// minimizes, maximizes and closes it.
        /// </summary>
        private MultiMediaPreviewContentWindow m_contentWindow = null;

        /// <summary>
        /// Subscribes to the SDK media events here and unsubscribes in Window_Closed, so this
        /// instance handles events only while open. G_CurrentMediaSharingItem must already be set,
        /// since its file name is read for the title.
        /// </summary>
        public MultiMediaPreviewWindow(MultiMediaPreviewContentWindow contentWindow, AppInfo appinfo)
        {
            m_contentWindow = contentWindow;
            InitializeComponent();
            NemoManager.Instance.Callback.MultiMediaEvent += new MultiMediaEventHandler(OnMultiMedia);
            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
            // The true argument makes the handlers run even after the slider has marked the button
            // events handled, which it does for presses on its own track and thumb.
            process.AddHandler(Slider.MouseLeftButtonDownEvent, new MouseButtonEventHandler(process_MouseLeftDown), true);
            process.AddHandler(Slider.MouseLeftButtonUpEvent, new MouseButtonEventHandler(process_MouseLeftUp), true);

            InitMediaList();
            SetTitle(InfomationCollector.G_CurrentMediaSharingItem.mediaFileName);
        }

        /// <summary>
        /// Rebuilds the playlist panel from G_MultiMediaSharingList and is called again after every
        /// add, remove or clear, so the panel matches the list. Each row's handlers capture their
        /// own item, so clicking selects and plays that entry and removing deletes exactly that
        /// entry.
        /// </summary>
        private void InitMediaList()
        {
            LogHelper.Info("init media list");
            mediaItemList.Children.Clear();
            foreach (MultiMediaSharingItem item in InfomationCollector.G_MultiMediaSharingList)
            {
                MultiMediaListItem listitem = new MultiMediaListItem();
                listitem.selectBtn.GroupName = "media_items";
                listitem.selectBtn.Content = item.mediaFileName;
                // The radio group keeps at most one row checked; startBtn_Click later reads that
                // check to pick the item to resume.
                listitem.selectBtn.IsChecked = item.isMediaPlaying;
                ToolTip itemTip = listitem.selectBtn.ToolTip as ToolTip;
                if (itemTip != null)
                {
                    itemTip.Content = item.mediaFileName;
                }
                listitem.SharingItemInfo = item;
                listitem.selectBtn.Click += (a, b) =>
                {
                    InfomationCollector.G_CurrentMediaSharingItem = item;
                    PlayMedia();
                };

                listitem.removeBtn.Click += (a, b) =>
                {
                    LogHelper.Info(string.Format("remove media item : {0}", item.mediaFilePath));

                    // When the removed entry is the one playing, PlayNext runs before Remove so it
                    // can still find the entry by path and pick the one after it.
                    if (InfomationCollector.G_CurrentMediaSharingItem != null)
                    {
                        LogHelper.Info(string.Format("current media item : {0}", InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath));
                        if (InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath == item.mediaFilePath)
                        {
                            //和当前播放的文件相同，删除并播放下一个文件
                            PlayNext();
                        }
                        
                    }
                    InfomationCollector.G_MultiMediaSharingList.Remove(item);
                    InitMediaList();
                };

                mediaItemList.Children.Add(listitem);
            }

            // The count shown is the number of rows just built, which equals the list size.
            fileCount.Text = string.Format(CommonFunc.GetLanguageText("TotleShareFileCount"), mediaItemList.Children.Count);
            // An empty list hides the scroll area, shows the empty placeholder and disables the
            // play button.
            if (mediaItemList.Children.Count > 0)
            {
                listScroll.Visibility = Visibility.Visible;
                listEmpty.Visibility = Visibility.Collapsed;
                startBtn.IsEnabled = true;
            }
            else
            {
                listScroll.Visibility = Visibility.Collapsed;
                listEmpty.Visibility = Visibility.Visible;
                startBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Turns a millisecond position into text; ms × 10000 gives DateTime ticks. For example
        /// 75600 gives "01:15", and 3725000, which is at least one hour, gives "01:02:05".
        /// </summary>
        private string FormatProgressTime(long time)
        {
            string ret = string.Empty;
            DateTime dtime = new DateTime(time * 10000);
            // 1000 * 60 * 60 is one hour in milliseconds; shorter times drop the hour field.
            if (time / (1000 * 60 * 60) >= 1)
            {//大于1小时
                ret = dtime.ToString("HH:mm:ss");
            }
            else
            {
                ret = dtime.ToString("mm:ss");
            }
            return ret;
        }

        /// <summary>
        /// Chooses and starts the entry after the current one according to m_repeatType. The title
        /// is cleared first and is set again only if PlayMedia reaches a playable file.
        /// </summary>
        private void PlayNext()
        {
            SetTitle("");
            int count = InfomationCollector.G_MultiMediaSharingList.Count;
            // With an empty list the video pane is emptied and Next is disabled; nothing is played
            // or stopped.
            if (count <= 0)
            {//列表为空
                LogHelper.Info("media list empty");
                m_contentWindow.rightContent.Child = null;
                playNext.IsEnabled = false;
                return;
            }
            LogHelper.Info("playnext media");
            if (m_repeatType == PlayRepeatType.PlayRepeatTypeList || m_repeatType == PlayRepeatType.PlayRepeatTypeLoop)
            {
                // index stays 0 when there is no current item or its path is not in the list, so
                // list mode then stops and loop mode starts from the first entry. Example with
                // three entries: current at position 1 gives index 2, and current at position 2
                // wraps to 0.
                int index = 0;
                if (InfomationCollector.G_CurrentMediaSharingItem != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (InfomationCollector.G_MultiMediaSharingList[i].mediaFilePath == InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath)
                        {
                            index = (i + 1) >= count ? 0 : (i + 1);
                            break;
                        }
                    }
                }
                // In list mode an index of 0 ends playback: the current item is cleared and the
                // player stopped instead of restarting from the top.
                if (index == 0 && m_repeatType == PlayRepeatType.PlayRepeatTypeList)
                {//列表播放到最后一个
                    LogHelper.Info("play list last and stop");
                    InfomationCollector.G_CurrentMediaSharingItem = null;
                    NemoManager.Instance.MediaFileStop();
                    return;
                }
                else
                {
                    InfomationCollector.G_CurrentMediaSharingItem = InfomationCollector.G_MultiMediaSharingList[index];
                    PlayMedia();
                    return;
                }
            }
            else if (m_repeatType == PlayRepeatType.PlayRepeatTypeSingle)
            {
                // Single-repeat replays the same current item; if it is null, PlayMedia stops
                // playback.
                PlayMedia();
                return;
            }
            else if (m_repeatType == PlayRepeatType.PlayRepeatTypeRandom)
            {
                // RandomPlay needs a non-empty list, which the count check above ensures.
                RandomPlay();
                return;
            }
        }

        /// <summary>
        /// Validates G_CurrentMediaSharingItem and asks the SDK to prepare it; playback begins
        /// later, when the Prepared event reaches OnMultiMedia. Each rejection shows a toast and
        /// moves on through PlayNext, and a null current item stops playback.
        /// </summary>
        private void PlayMedia()
        {
            if (InfomationCollector.G_CurrentMediaSharingItem != null)
            {
                LogHelper.Info(string.Format("play media : {0}", InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath));
                if (!File.Exists(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath))
                {
                    // The path is kept because PlayNext replaces G_CurrentMediaSharingItem.
                    // PlayNext also runs before the removal so that it can locate this entry and
                    // choose the one after it.
                    string missingFilePath = InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath;
                    //文件不存在
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MediaFileNotExists"), this);
                    PlayNext();
                    // The entry is found again by path, only the first match is removed, and then
                    // the panel is rebuilt.
                    for (int i = 0; i < InfomationCollector.G_MultiMediaSharingList.Count; i++)
                    {
                        if (InfomationCollector.G_MultiMediaSharingList[i].mediaFilePath == missingFilePath)
                        {
                            InfomationCollector.G_MultiMediaSharingList.RemoveAt(i);
                            break;
                        }
                    }
                    InitMediaList();
                    return;
                }

                SetTitle(string.Format(CommonFunc.GetLanguageText("InSharingFile"), InfomationCollector.G_CurrentMediaSharingItem.mediaFileName));

                SDKMediaFileInfo fileInfo = NemoManager.Instance.GetMediaFileInfo(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath);
                // A file is rejected only when both sides exceed 1920×1080: 2560×1440 is refused,
                // while 2560×1080 passes this check.
                if (fileInfo.width > 1920 && fileInfo.height > 1080)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MediaFileRatioError"), this);
                    LogHelper.Info("media file ratio error and play next");
                    PlayNext();
                    return;
                }
                // Still images with a zero width or height are refused before any prepare call.
                if (fileInfo.type == SDKMediaFileType.SDKMediaFileTypePic || fileInfo.type == SDKMediaFileType.SDKMediaFileTypeImage)
                {
                    if (fileInfo.width == 0 || fileInfo.height == 0)
                    {
                        GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MediaFileEmpty"), this);
                        LogHelper.Info("media file width or height is 0 and play next");
                        PlayNext();
                        return;
                    }
                }
                //判断类型并播放文件
                if (fileInfo.type == InfomationCollector.G_CurrentMediaType)
                {
                    // When the type matches the one recorded last, the file is prepared at once.
                    NemoManager.Instance.MediaFilePrepare(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath, 0.5f);
                }
                else
                {
                    // On a type change the restart flag is set, sharing is stopped, and the new
                    // type is recorded so the next comparison matches; no prepare call is made in
                    // this branch. A file of unknown type leads to no action at all.
                    if (fileInfo.type != SDKMediaFileType.SDKMediaFileTypeUnKnow)
                    {
                        InfomationCollector.G_ShouldRestartMediaShare = true;
                        NemoManager.Instance.StopMediaFileSharing();
                        InfomationCollector.G_CurrentMediaType = fileInfo.type;
                        LogHelper.Info(string.Format("current media type : {0}", InfomationCollector.G_CurrentMediaType));
                    }
                }
            }
            else
            {
                LogHelper.Info("play media null and stop");
                NemoManager.Instance.MediaFileStop();
            }
        }

        /// <summary>
        /// Keeps the title text and its tooltip the same, so the tooltip always shows the full
        /// current title.
        /// </summary>
        private void SetTitle(string str)
        {
            title.Text = str;
            ToolTip tip = title.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = str;
            }
        }

        private void RandomPlay()
        {
            // m_playedIndices holds the indices already played in the current random round. Indices
            // past the end are dropped after removals, and a used-up round is reset so that a
            // fresh index always exists.
            m_playedIndices.RemoveWhere(x => x >= InfomationCollector.G_MultiMediaSharingList.Count);
            // If every current index has been used, the round starts over; this also covers a list
            // that shrank below the number of stored indices.
            if (m_playedIndices.Count >= InfomationCollector.G_MultiMediaSharingList.Count)
            {
                m_playedIndices.Clear();
            }
            // Draws again by recursion until an unused index comes up. Example with three entries
            // and {0, 2} used: only 1 is accepted, which fills the round and clears the set.
            int id = rdm.Next(0, InfomationCollector.G_MultiMediaSharingList.Count);
            if (!m_playedIndices.Contains(id))
            {
                m_playedIndices.Add(id);
                // Clearing as soon as the round is full means the next call may draw any index,
                // including the one just played.
                if (m_playedIndices.Count == InfomationCollector.G_MultiMediaSharingList.Count)
                {
                    m_playedIndices.Clear();
                }

                LogHelper.Info("random play");
                InfomationCollector.G_CurrentMediaSharingItem = InfomationCollector.G_MultiMediaSharingList[id];
                PlayMedia();
            }
            else
            {
                RandomPlay();
            }
        }

        /// <summary>
        /// Handles SDK media events, which arrive as Prepared, Started, Position, then Completion
        /// or Error. Each branch updates the controls, and the Prepared and Started branches move
        /// playback on.
        /// </summary>
        private void OnMultiMedia(SDKMediaFileEvent info)
        {
            if (info.eventType == SDKMediaFileEventType.SDKMediaFileEventTypePrepared)
            {//资源准备好
                // Duration is kept in milliseconds, both for the progress text and for turning
                // slider percentages into seek times.
                m_mediaDueation = info.duration;
                totalrocessText.Text = FormatProgressTime(m_mediaDueation);
                startBtn.IsChecked = true;
                startBtn.IsEnabled = true;
                m_isAudioOnly = info.hasAudio && !info.hasVideo;
                m_isVideoOnly = !info.hasAudio && info.hasVideo;
                // The current slider volume is applied before start, scaled from 0–100 to 0–1;
                // video-only files skip it.
                if (!m_isVideoOnly)
                {
                    NemoManager.Instance.MediaFileAdjustVolume(((float)audioSet.Value) / 100.0f);
                }
                process.IsEnabled = true;
                audioSet.IsEnabled = true;
                // Playback starts automatically once the file is prepared, so PlayMedia needs no
                // separate start call.
                NemoManager.Instance.MediaFileStart();
            }
            else if (info.eventType == SDKMediaFileEventType.SDKMediaFileEventTypeStarted)
            {//文件开始播放
                // Files with video get the SDK's video element stretched into the content window's
                // right pane. CommonFunc.SetParentNull is called with the element and that pane
                // before the element is assigned as the pane's child.
                if (!m_isAudioOnly)
                {
                    audioContent.Visibility = Visibility.Collapsed;
                    m_mediaControl = NemoManager.Instance.GetVideoElement4MediaFile();
                    m_mediaControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    m_mediaControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    CommonFunc.SetParentNull(m_mediaControl, m_contentWindow.rightContent);
                    m_contentWindow.rightContent.Child = m_mediaControl;
                }
                else
                {
                    audioContent.Visibility = Visibility.Visible;
                }
                //列表播放
                for (int i = 0; i < mediaItemList.Children.Count; i++)
                {
                    // Rows are matched by path to check and mark the playing entry; Next stays
                    // enabled except in list mode on the last row.
                    MultiMediaListItem item = mediaItemList.Children[i] as MultiMediaListItem;
                    if (item.SharingItemInfo.mediaFilePath.Equals(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath))
                    {
                        item.SharingItemInfo.isMediaPlaying = true;
                        item.selectBtn.IsChecked = true;
                        // Example with four rows in list mode: playing the last row disables Next,
                        // while any earlier row enables it. Loop, random and single modes always
                        // enable it.
                        if (m_repeatType != PlayRepeatType.PlayRepeatTypeList || i < mediaItemList.Children.Count - 1 )
                        {
                            playNext.IsEnabled = true;
                        }
                        else
                        {
                            playNext.IsEnabled = false;
                        }
                    }
                }
            }
            else if (info.eventType == SDKMediaFileEventType.SDKMediaFileEventTypePosition)
            {//播放时间
                // Position events are in milliseconds and set the slider as a percentage: 75600 of
                // 200000 gives 37.8.
                long time = info.position;
                // A zero duration would divide by zero, and a drag in progress must not be
                // overridden, so the slider is left alone in both cases; the time text still
                // updates.
                if (m_mediaDueation != 0 && !m_isProcessMouseDown)
                {
                    process.Value = time * 100.0 / m_mediaDueation;
                }
                currentProcessText.Text = FormatProgressTime(time);
            }
            else if (info.eventType == SDKMediaFileEventType.SDKMediaFileEventTypeCompletion)
            {//播放结束
                // Completion resets the progress controls and empties the video pane. Only a
                // completion with no error code goes on to the next file; an error code is shown
                // and playback stays stopped.
                audioContent.Visibility = Visibility.Collapsed;
                startBtn.IsChecked = false;
                resetControl();
                if (info.errorCode != SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone)
                {
                    GlobalControl.Instance.showToast(info.errorCode.ToString(), this);
                }
                else
                {//正常停止
                    LogHelper.Info("media file stop and play next");
                    PlayNext();
                }
            }
            else if (info.eventType == SDKMediaFileEventType.SDKMediaFileEventTypeError)
            {//文件格式错误
                // A format error is reported and skipped by moving on to the next entry, with the
                // play button unchecked.
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MediaFileFormatError"), this);
                startBtn.IsChecked = false;
                LogHelper.Info("media file error and play next");
                PlayNext();
            }
        }

        /// <summary>
        /// Returns the progress, volume and time displays to their idle state and clears the video
        /// pane; the next Prepared event enables the controls again.
        /// </summary>
        private void resetControl()
        {
            process.Value = 0.0;
            process.IsEnabled = false;
            audioSet.IsEnabled = false;
            currentProcessText.Text = "00:00";
            totalrocessText.Text = "00:00";
            m_contentWindow.rightContent.Child = null;

        }

        private void process_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            m_isProcessMouseDown = true;
        }

        private void process_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            // The slider runs 0–100, so it is read as a percentage of the duration: a value of
            // 37.8 on a 200000 ms file seeks to 37.8 * 200000 / 100 = 75600 ms.
            long seekTime = (long)(((Slider)sender).Value * m_mediaDueation / 100);
            // Seeking happens only on release, and the drag flag clears after it so position
            // events resume moving the thumb.
            NemoManager.Instance.MediaFileSeek(seekTime);
            m_isProcessMouseDown = false;
        }

        /// <summary>
        /// Minimize, maximize, restore and close are sent to the content window rather than to this
        /// one.
        /// </summary>
        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(m_contentWindow);
        }

        /// <summary>
        /// The screen working area is in pixels, so it is divided by the DPI scale to get WPF
        /// units; at 1.25 scale, a 1040-pixel-high area allows 832 units. This window is allowed 8
        /// more units of height, and its grid is shifted 8 units right and down.
        /// </summary>
        private void maxBtn_Click(object sender, RoutedEventArgs e)
        {
            double dpiScale = CommonFunc.GetDpiFromVisual(this);
            System.Windows.Forms.Screen wndScreen = System.Windows.Forms.Screen.FromHandle(CommonFunc.getWndHandle(this));
            m_contentWindow.MaxHeight = (wndScreen.WorkingArea.Height) / dpiScale;
            m_contentWindow.MaxWidth = (wndScreen.WorkingArea.Width) / dpiScale;
            MaxHeight = wndScreen.WorkingArea.Height / dpiScale + 8;
            MaxWidth = wndScreen.WorkingArea.Width / dpiScale;
            contentGrid.Margin = new Thickness(8, 8, 0, 0);
            SystemCommands.MaximizeWindow(m_contentWindow);
        }

        /// <summary>
        /// Removes the size caps set by maxBtn_Click and the 8-unit grid offset before restoring.
        /// </summary>
        private void revertBtn_Click(object sender, RoutedEventArgs e)
        {
            m_contentWindow.MaxHeight = double.PositiveInfinity;
            m_contentWindow.MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;
            MaxWidth = double.PositiveInfinity;
            contentGrid.Margin = new Thickness(0);
            SystemCommands.RestoreWindow(m_contentWindow);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.CloseWindow(m_contentWindow);
        }

        private void speaker_MouseEnter(object sender, MouseEventArgs e)
        {
            speakerVolumeControl.Visibility = Visibility.Visible;
        }

        private void speaker_MouseLeave(object sender, MouseEventArgs e)
        {
            // The volume popup hides only when the pointer is over neither the speaker button nor
            // the popup, so moving between the two keeps it open.
            if (!speakerVolumeControl.IsMouseOver && !speaker.IsMouseOver)
            {
                speakerVolumeControl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same check as speaker_MouseLeave, run when the pointer leaves the popup.
        /// </summary>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!speaker.IsMouseOver && !speakerVolumeControl.IsMouseOver)
            {
                speakerVolumeControl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Mute saves the slider value and sets it to 0, which reaches the SDK through
        /// audioSet_ValueChanged; unmute restores the saved value the same way.
        /// </summary>
        private void speaker_Click(object sender, RoutedEventArgs e)
        {
            if (speaker.IsChecked == true)
            {
                m_unmuteVolume = audioSet.Value;
                audioSet.Value = 0;
            }
            else
            {
                audioSet.Value = m_unmuteVolume;
            }
        }

        /// <summary>
        /// Sends the slider's 0–100 value to the SDK as 0–1, so 50 becomes 0.5; video-only files
        /// have no audio to adjust.
        /// </summary>
        private void audioSet_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_isVideoOnly)
            {
                return;
            }
            float volume = (float)(audioSet.Value);
            NemoManager.Instance.MediaFileAdjustVolume(volume / 100.0f);
        }

        /// <summary>
        /// If content sharing is already in the continue state when the window first renders, the
        /// current item is prepared at once, and playback follows through the Prepared event.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            if (InfomationCollector.G_ContentState == SDKShareState.SDKShareStateContinue)
            {//内容共享已经开启
                NemoManager.Instance.MediaFilePrepare(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath, 0.5f);
            }
        }
        /// <summary>
        /// Keeps the content window at this window's top-left corner whenever this window moves.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            m_contentWindow.Left = this.Left;
            m_contentWindow.Top = this.Top;
        }

        /// <summary>
        /// Swaps the maximize and restore buttons to match this window's state.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (WindowState == WindowState.Maximized)
            {
                maxBtn.Visibility = Visibility.Collapsed;
                revertBtn.Visibility = Visibility.Visible;
            }
            else
            {
                maxBtn.Visibility = Visibility.Visible;
                revertBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Ends the media session: the shared list and current item are cleared, sharing is
        /// stopped, the player is stopped and released, and the event handler is removed. A new
        /// delegate instance removes the subscription because delegates compare equal by target and
        /// method.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            LogHelper.Info("multi media preview window closed");
            InfomationCollector.G_MultiMediaSharingList.Clear();
            InfomationCollector.G_CurrentMediaSharingItem = null;
            NemoManager.Instance.StopMediaFileSharing();
            NemoManager.Instance.MediaFileStop();
            NemoManager.Instance.MediaFileRelease();
            NemoManager.Instance.Callback.MultiMediaEvent -= new MultiMediaEventHandler(OnMultiMedia);
        }

        /// <summary>
        /// Checked means play: the checked row becomes current. If there is still no current item,
        /// the first entry is played from scratch through PlayMedia; otherwise the media already
        /// prepared is resumed. Unchecked pauses.
        /// </summary>
        private void startBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info(string.Format("play btn click : {0}", startBtn.IsChecked));
            if (startBtn.IsChecked == true)
            {
                if (InfomationCollector.G_MultiMediaSharingList.Count == 0)
                {
                    LogHelper.Info("media list is empty can't play");
                    return;
                }

                // The radio group allows at most one checked row; if none is checked, the previous
                // current item is kept.
                foreach (Control item in mediaItemList.Children)
                {
                    MultiMediaListItem listItem = item as MultiMediaListItem;
                    if (listItem.selectBtn.IsChecked == true)
                    {
                        InfomationCollector.G_CurrentMediaSharingItem = listItem.SharingItemInfo;
                    }
                }
                if (InfomationCollector.G_CurrentMediaSharingItem == null)
                {
                    LogHelper.Info("current media is null and play the first");
                    InfomationCollector.G_CurrentMediaSharingItem = InfomationCollector.G_MultiMediaSharingList[0];
                    PlayMedia();
                }
                else
                {
                    NemoManager.Instance.MediaFileStart();
                }

            }
            else
            {
                NemoManager.Instance.MediaFilePause();
            }
        }

        /// <summary>
        /// Ignored on an empty list, so this button never reaches PlayNext's empty-list branch.
        /// </summary>
        private void playNext_Click(object sender, RoutedEventArgs e)
        {
            if (InfomationCollector.G_MultiMediaSharingList.Count == 0)
            {
                return;
            }
            LogHelper.Info("play next click");

            PlayNext();
        }

        /// <summary>
        /// A null result from the dialog means nothing was added; otherwise Next is enabled and the
        /// panel is rebuilt from the updated list.
        /// </summary>
        private void selectFile_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("select file clicked");
            if (GlobalControl.Instance.ShowSelectMultiMediaDialog() == null)
            {
                return;
            }
            playNext.IsEnabled = true;
            InitMediaList();
        }

        /// <summary>
        /// Syncs the popup's options with the current mode before opening it.
        /// </summary>
        private void repeatType_Click(object sender, RoutedEventArgs e)
        {
            repeatSelectList.IsChecked = m_repeatType == PlayRepeatType.PlayRepeatTypeList;
            repeatSelectLoop.IsChecked = m_repeatType == PlayRepeatType.PlayRepeatTypeLoop;
            repeatSelectRandom.IsChecked = m_repeatType == PlayRepeatType.PlayRepeatTypeRandom;
            repeatSelectSingle.IsChecked = m_repeatType == PlayRepeatType.PlayRepeatTypeSingle;
            repeatSelect.IsOpen = true;
        }

        /// <summary>
        /// Clearing happens only when the confirm button is clicked. Resetting G_CurrentMediaType
        /// to unknown means the next file of known type takes PlayMedia's type-change branch and
        /// stops sharing.
        /// </summary>
        private void clearList_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("show clear media tips");
            TipsDlg dlg = new TipsDlg(this, watermark.AInfo);
            dlg.title.Text = CommonFunc.GetLanguageText("ClearShareFileListTitle");
            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("ClearShareFileListTips");
            dlg.BtnOK.Content = CommonFunc.GetLanguageText("ClearShareFileList");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            dlg.BtnOK.Click += (a, b) =>
            {
                LogHelper.Info("clear media list");
                SetTitle("");
                InfomationCollector.G_MultiMediaSharingList.Clear();
                InfomationCollector.G_CurrentMediaSharingItem = null;
                InfomationCollector.G_CurrentMediaType = SDKMediaFileType.SDKMediaFileTypeUnKnow;
                InitMediaList();
                NemoManager.Instance.MediaFileStop();
                NemoManager.Instance.MediaFileRelease();
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Hides the playlist panel when the toggle is checked and mirrors that on the content
        /// window's left border.
        /// </summary>
        private void listControl_Click(object sender, RoutedEventArgs e)
        {
            leftControl.Visibility = listControl.IsChecked == true ? Visibility.Collapsed : Visibility.Visible;
            m_contentWindow.leftBorder.Visibility = leftControl.Visibility;
        }
        /// <summary>
        /// The first checked option sets the mode and the button icon from the matching resource.
        /// If none is checked, the mode is unchanged, but the choice is still logged and the popup
        /// closed.
        /// </summary>
        private void repeatSelect_Click(object sender, RoutedEventArgs e)
        {
            if (repeatSelectList.IsChecked == true)
            {
                m_repeatType = PlayRepeatType.PlayRepeatTypeList;
                repeatType.Content = TryFindResource("repeat_list");
            }
            else if (repeatSelectLoop.IsChecked == true)
            {
                m_repeatType = PlayRepeatType.PlayRepeatTypeLoop;
                repeatType.Content = TryFindResource("repeat_loop");
            }
            else if (repeatSelectRandom.IsChecked == true)
            {
                m_repeatType = PlayRepeatType.PlayRepeatTypeRandom;
                repeatType.Content = TryFindResource("repeat_random");
            }
            else if (repeatSelectSingle.IsChecked == true)
            {
                m_repeatType = PlayRepeatType.PlayRepeatTypeSingle;
                repeatType.Content = TryFindResource("repeat_single");
            }
            LogHelper.Info(string.Format("select repeat type : {0}", m_repeatType));
            repeatSelect.IsOpen = false;
        }

        /// <summary>
        /// Keeps the content window the same size as this one.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_contentWindow.Width = ActualWidth;
            m_contentWindow.Height = ActualHeight;
        }

        /// <summary>
        /// Dragging with the left button held moves the window, and OnLocationChanged then moves
        /// the content window with it.
        /// </summary>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Toggles the play button and runs its click logic, so clicking the video area plays or
        /// pauses; a null check state stays null. The click handler does not read either null
        /// argument.
        /// </summary>
        private void videoContentBtn_Click(object sender, RoutedEventArgs e)
        {
            startBtn.IsChecked = startBtn.IsChecked == null ? (bool?)null : !(startBtn.IsChecked.Value);
            startBtn_Click(null, null);
        }

        /// <summary>
        /// A checked speaker means muted, so the tooltip offers unmute.
        /// </summary>
        private void speaker_Checked(object sender, RoutedEventArgs e)
        {
            ToolTip tip = speaker.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = CommonFunc.GetLanguageText("PlayAudiounMute");
            }
            
        }

        private void speaker_Unchecked(object sender, RoutedEventArgs e)
        {
            ToolTip tip = speaker.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = CommonFunc.GetLanguageText("PlayAudioMute");
            }
        }

        /// <summary>
        /// A checked play button means playing, so the tooltip offers pause; unchecked offers
        /// start.
        /// </summary>
        private void startBtn_Checked(object sender, RoutedEventArgs e)
        {
            ToolTip tip = startBtn.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = CommonFunc.GetLanguageText("PausePlay");
            }
        }

        private void startBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            ToolTip tip = startBtn.ToolTip as ToolTip;
            if (tip != null)
            {
                tip.Content = CommonFunc.GetLanguageText("StartPlay");
            }
        }
    }
}
