/*
 * Texts and settings are loaded on first use and then kept in static fields for the life of the
 * process. Settings sit in one dictionary keyed by the AppInfo's ids. Every getter and setter goes
 * through Read or Update, which take the same lock, and each Update rewrites the whole file. The
 * window helpers touch WPF objects and so must run on the UI thread. The head-image download is
 * asynchronous and sets the Image when the bytes arrive.
 */
using NemoSDK;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NemoVideoWindow
{
    /// <summary>
    /// Helpers shared by the windows: the texts of the program (lang.json next to the program), DPI, images, window
    /// handles, and the user's settings per AppInfo (kept as JSON in the program's AppData folder).
    /// </summary>
    internal static class CommonFunc
    {
        /// <summary>
        /// One AppInfo's saved settings.
        /// </summary>
        private class UserSettings
        {
            /// <summary>
            /// Per-type on/off flags; a type with no entry reads as on (see GetNormalSetting).
            /// </summary>
            public Dictionary<Normal_Set, bool> normal = new Dictionary<Normal_Set, bool>();
            /// <summary>
            /// Chosen device id per device type, stored together with devIsDefault by
            /// SetDefaultDeviceIdByType.
            /// </summary>
            public Dictionary<SDKMediaDevType, string> devIds = new Dictionary<SDKMediaDevType, string>();
            public Dictionary<SDKMediaDevType, bool> devIsDefault = new Dictionary<SDKMediaDevType, bool>();
            /// <summary>
            /// These initial values are what an AppInfo with no saved settings gets, and what a
            /// saved JSON without the field keeps: mirroring by flipping, no virtual background,
            /// empty strings.
            /// </summary>
            public int mirrorMode = (int)MirrorModeType.MIRROR_MODE_FLIPPING;
            public int virtualMode = (int)SDKVirtualBackgroundMode.SDKNoVirtual;
            public string virtualImgPath = "";
            public string virtualAllImgPath = "";
            public string beautyFilterInfo = "";
            public string netRoute = "";
        }

        /// <summary>
        /// Null until the first GetLanguageText call loads lang.json; if loading fails it becomes
        /// an empty dictionary, so the file is not read again.
        /// </summary>
        private static Dictionary<string, string> s_texts;
        /// <summary>
        /// All AppInfos' settings keyed by SettingsKey; loaded once and only touched inside
        /// s_settingsLock.
        /// </summary>
        private static Dictionary<string, UserSettings> s_settings;
        private static readonly object s_settingsLock = new object();
        /// <summary>
        /// One client shared by all head-image downloads.
        /// </summary>
        private static readonly HttpClient s_http = new HttpClient();

        public static string GetAppdataInternalPathName()
        {
            return "NemoVideoWindow";
        }

        public static string GetLanguageText(string key)
        {
            if (s_texts == null)
            {
                try
                {
                    // lang.json is read from the program's folder, not from the working directory.
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang.json");
                    s_texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                }
                catch (Exception ex)
                {
                    LogHelper.Error("language file : " + ex.Message);
                    s_texts = new Dictionary<string, string>();
                }
            }
            string text;
            // A null key, or one missing from the file, falls through and the key itself is
            // returned, so an untranslated label shows its key.
            if (key != null && s_texts.TryGetValue(key, out text))
            {
                return text;
            }
            LogHelper.Warning("no text for " + key);
            return key;
        }

        /// <summary>
        /// The DPI scale of the screen a visual is on (1.0 at 96 dpi).
        /// </summary>
        public static double GetDpiFromVisual(Visual visual)
        {
            if (visual == null)
            {
                return 1.0;
            }
            // DpiScaleX is the ratio to 96 dpi; for example, 144 dpi gives 1.5.
            return VisualTreeHelper.GetDpi(visual).DpiScaleX;
        }

        /// <summary>
        /// The factor that fits a width x height area into a new one, keeping its proportions.
        /// </summary>
        public static double ScalingRatio(double originWidth, double originHeight, double currWidth, double currHeight)
        {
            if (originWidth <= 0 || originHeight <= 0)
            {
                return 1.0;
            }
            // The smaller ratio wins so that both sides fit: 1920x1080 into 960x720 gives min(0.5,
            // 0.667) = 0.5, that is 960x540. Zero or negative origin sizes return 1.0 instead of
            // dividing by zero.
            return Math.Min(currWidth / originWidth, currHeight / originHeight);
        }

        public static IntPtr getWndHandle(Window window)
        {
            // The handle is IntPtr.Zero when the window's native window has not been created yet.
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }

        public static void activeWnd(Window window)
        {
            if (window == null)
            {
                return;
            }
            // Restoring first brings the window back to its normal size before it is shown and
            // brought to the front.
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Whether the window exists and has not been closed.
        /// </summary>
        public static bool CheckWindowExist<T>(T window) where T : Window
        {
            if (window == null)
            {
                return false;
            }
            // WPF drops a window from Application.Current.Windows once it is closed, so being in
            // the list means it is still open.
            foreach (Window w in Application.Current.Windows)
            {
                if (w == window)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the picture at url (a head image) in image; the fallback picture while it loads and when it fails.
        /// </summary>
        public static async void GetNetworkImage(string url, Image image, string fallback = null)
        {
            if (image == null)
            {
                return;
            }
            // The fallback is set at once, so the Image is not blank during the download and keeps
            // the fallback if the download fails.
            if (!string.IsNullOrEmpty(fallback))
            {
                image.Source = new BitmapImage(new Uri(fallback));
            }
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            try
            {
                // When called from the UI thread, the await resumes there, so image.Source can be
                // set below.
                byte[] data = await s_http.GetByteArrayAsync(url);
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the bitmap no longer needs
                // the MemoryStream afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(data);
                bitmap.EndInit();
                image.Source = bitmap;
            }
            catch (Exception ex)
            {
                LogHelper.Warning(string.Format("head image {0} : {1}", url, ex.Message));
            }
        }

        /// <summary>
        /// Takes an element out of its old parent so that it can be put into a new one.
        /// </summary>
        public static void SetParentNull(FrameworkElement element, Decorator newParent)
        {
            // Nothing to do when there is no element, it has no parent, or it already sits in the
            // target.
            if (element == null || element.Parent == null || element.Parent == newParent)
            {
                return;
            }
            // A WPF element can have only one logical parent, so adding it to newParent while it
            // is still attached would throw. Each known container kind is emptied in its own way,
            // and any other parent type is left as it is.
            if (element.Parent is Decorator decorator)
            {
                decorator.Child = null;
            }
            else if (element.Parent is Panel panel)
            {
                panel.Children.Remove(element);
            }
            else if (element.Parent is ContentControl content)
            {
                content.Content = null;
            }
        }

        public static DateTime GetDateTime(long ms)
        {
            // ms counts milliseconds since the Unix epoch in UTC; the result is converted to the
            // machine's local time zone.
            return DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime;
        }

        public static bool IsDeviceSame(string deviceId1, string deviceId2)
        {
            // Ids match case-insensitively; a null or empty first id never matches, not even
            // another empty one.
            return !string.IsNullOrEmpty(deviceId1) && string.Equals(deviceId1, deviceId2, StringComparison.OrdinalIgnoreCase);
        }

        public static NemoUserDeviceInfo GetDeviceInfo()
        {
            NemoUserDeviceInfo info = new NemoUserDeviceInfo
            {
                osVersion = Environment.OSVersion.ToString(),
                machineName = Environment.MachineName,
                processorCount = Environment.ProcessorCount
            };
            // Device names come from the SDK's current list for each type.
            AddDevNames(info.cameras, SDKMediaDevType.SDKCamera);
            AddDevNames(info.microphones, SDKMediaDevType.SDKMicphone);
            AddDevNames(info.speakers, SDKMediaDevType.SDKSpeakers);
            return info;
        }

        private static void AddDevNames(List<string> names, SDKMediaDevType type)
        {
            SDKMediaDevInfo[] devs = NemoManager.Instance.GetDevList(type);
            // A null list from the SDK leaves names unchanged.
            if (devs == null)
            {
                return;
            }
            foreach (SDKMediaDevInfo dev in devs)
            {
                names.Add(dev.devName);
            }
        }

        // saved settings, per AppInfo

        private static string SettingsPath()
        {
            // For example %APPDATA%\NemoVideoWindow\settings.json; this one file holds the
            // settings of every AppInfo.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), GetAppdataInternalPathName(), "settings.json");
        }

        private static string SettingsKey(AppInfo appinfo)
        {
            // The three ids are joined with '|': oid "a", appOid "b" and appId "c" give "a|b|c". A
            // null AppInfo maps to the empty key, so all such calls share one entry.
            return appinfo == null ? "" : string.Format("{0}|{1}|{2}", appinfo.oid, appinfo.appOid, appinfo.appId);
        }

        private static UserSettings Settings(AppInfo appinfo)
        {
            // Callers hold s_settingsLock (through Read and Update), so loading and creating
            // entries do not race.
            if (s_settings == null)
            {
                try
                {
                    string path = SettingsPath();
                    // A missing file, unreadable JSON, or a file holding null all end up with the
                    // empty dictionary below.
                    s_settings = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, UserSettings>>(File.ReadAllText(path)) : null;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("settings : " + ex.Message);
                }
                if (s_settings == null)
                {
                    s_settings = new Dictionary<string, UserSettings>();
                }
            }
            string key = SettingsKey(appinfo);
            // A fresh entry with default values exists only in memory; it reaches the file with
            // the next Update.
            if (!s_settings.ContainsKey(key))
            {
                s_settings[key] = new UserSettings();
            }
            return s_settings[key];
        }

        private static void Update(AppInfo appinfo, Action<UserSettings> change)
        {
            lock (s_settingsLock)
            {
                // The change is applied before saving and stays in memory even if the write fails.
                change(Settings(appinfo));
                try
                {
                    string path = SettingsPath();
                    // The AppData subfolder may not exist yet on the first save.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // The whole dictionary is rewritten each time, so the settings of every
                    // AppInfo are saved together.
                    File.WriteAllText(path, JsonConvert.SerializeObject(s_settings));
                }
                catch (Exception ex)
                {
                    LogHelper.Error("save settings : " + ex.Message);
                }
            }
        }

        private static T Read<T>(AppInfo appinfo, Func<UserSettings, T> read)
        {
            lock (s_settingsLock)
            {
                // Reads also take the lock, since the first read may load the file into
                // s_settings.
                return read(Settings(appinfo));
            }
        }

        /// <summary>
        /// Join with mic on, join with camera on, show the floating window: all on until the user turns them off.
        /// </summary>
        public static bool GetNormalSetting(AppInfo appinfo, Normal_Set type)
        {
            // A type that was never set reads as true.
            return Read(appinfo, s => s.normal.ContainsKey(type) ? s.normal[type] : true);
        }

        public static void SetNormalSetting(AppInfo appinfo, Normal_Set type, bool value)
        {
            Update(appinfo, s => s.normal[type] = value);
        }

        public static void GetDefaultDeviceIdFromConfig(AppInfo appinfo, SDKMediaDevType type, ref string devId, ref bool isDefault)
        {
            string id = null;
            bool def = true;
            // The lambda fills the two locals; its return value of 0 only satisfies Read's
            // signature.
            Read(appinfo, s =>
            {
                s.devIds.TryGetValue(type, out id);
                if (s.devIsDefault.ContainsKey(type))
                {
                    def = s.devIsDefault[type];
                }
                return 0;
            });
            // With no saved id the result is "", and with no saved flag it is the system default
            // device (true).
            devId = id ?? "";
            isDefault = def;
        }

        public static void SetDefaultDeviceIdByType(AppInfo appinfo, SDKMediaDevType type, string devId, bool isDefault)
        {
            Update(appinfo, s =>
            {
                s.devIds[type] = devId;
                // Id and flag are always stored as a pair, in one save.
                s.devIsDefault[type] = isDefault;
            });
        }

        public static int GetVideoMirrorMode(AppInfo appinfo)
        {
            return Read(appinfo, s => s.mirrorMode);
        }

        public static void SetVideoMirrorMode(AppInfo appinfo, int mode)
        {
            Update(appinfo, s => s.mirrorMode = mode);
        }

        public static int GetVideoVirtualMode(AppInfo appinfo)
        {
            return Read(appinfo, s => s.virtualMode);
        }

        public static void SetVideoVirtualMode(AppInfo appinfo, int mode)
        {
            Update(appinfo, s => s.virtualMode = mode);
        }

        public static string GetVideoVirtualImgPath(AppInfo appinfo)
        {
            return Read(appinfo, s => s.virtualImgPath);
        }

        public static void SetVideoVirtualImgPath(AppInfo appinfo, string path)
        {
            Update(appinfo, s => s.virtualImgPath = path);
        }

        public static string GetVideoVirtualAllImgPath(AppInfo appinfo)
        {
            return Read(appinfo, s => s.virtualAllImgPath);
        }

        public static void SetVideoVirtualAllImgPath(AppInfo appinfo, string paths)
        {
            Update(appinfo, s => s.virtualAllImgPath = paths);
        }

        public static string GetBeautyFilterInfo(AppInfo appinfo)
        {
            return Read(appinfo, s => s.beautyFilterInfo);
        }

        public static void UpdateBeautyFilterInfo(AppInfo appinfo, string info)
        {
            Update(appinfo, s => s.beautyFilterInfo = info);
        }

        public static string GetCurrentNetRoute(AppInfo appinfo)
        {
            return Read(appinfo, s => s.netRoute);
        }

        public static void SetCurrentNetRoute(AppInfo appinfo, string sitePath)
        {
            // sitePath is stored as this AppInfo's net route and returned by GetCurrentNetRoute.
            Update(appinfo, s => s.netRoute = sitePath);
        }
    }
}
