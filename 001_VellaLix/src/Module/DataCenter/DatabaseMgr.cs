/*
 * Reads the whole key-to-value map once, in the constructor, and afterwards answers every read
 * from memory. Each update changes the map and rewrites the complete file while holding the lock
 * that reads also take, so a read never sees an update that is only half done. The notification
 * floor is one of these string values and is parsed back to a long on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// Keeps the store in one JSON file under the app data path, written on every change. Without a
    /// path the store lives in memory only. The "global" flag does not split the store.
    /// </summary>
    public class DatabaseMgr : IDatabaseMgr
    {
        private const string FILE_NAME = "VellaLixData.json";
        private const string KEY_NOTIFICATION_FLOOR = "NotificationFloor";

        private static readonly ILog log = LogManager.GetLogger(typeof(DatabaseMgr));

        private readonly string mFilePath;
        private readonly Dictionary<string, string> mValues;

        public DatabaseMgr(string appDataPath)
        {
            if (!string.IsNullOrEmpty(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
                mFilePath = Path.Combine(appDataPath, FILE_NAME);
            }
            // A missing file gives an empty map, and so does text that JsonUtil turns into null;
            // an exception from File.ReadAllText is not caught here and fails the constructor.
            mValues = (mFilePath != null && File.Exists(mFilePath)
                ? JsonUtil.toObject<Dictionary<string, string>>(File.ReadAllText(mFilePath))
                : null) ?? new Dictionary<string, string>();
        }

        public string getCommonStringInfo(string key, bool global)
        {
            // The map itself is the lock object, shared with updateCommonStringInfo, because
            // Dictionary is not safe for a read that runs during a write.
            lock (mValues)
            {
                string value;
                // An unknown key gives null, which getNotificationFloor turns into 0.
                return mValues.TryGetValue(key, out value) ? value : null;
            }
        }

        public void updateCommonStringInfo(string key, string value, bool global)
        {
            lock (mValues)
            {
                mValues[key] = value;
                // Save runs inside the lock, so concurrent updates write the file one at a time
                // and each write includes every earlier change.
                Save();
            }
        }

        public long getNotificationFloor()
        {
            long floor;
            // A missing or unparsable value reads as 0: a stored "1234" gives 1234, and an absent
            // key gives 0.
            return long.TryParse(getCommonStringInfo(KEY_NOTIFICATION_FLOOR, true), out floor) ? floor : 0;
        }

        public void updateNotificationFloor(long floor)
        {
            updateCommonStringInfo(KEY_NOTIFICATION_FLOOR, floor.ToString(), true);
        }

        private void Save()
        {
            if (mFilePath == null)
            {
                return;
            }
            try
            {
                // The whole map is serialized on every save, not just the key that changed.
                File.WriteAllText(mFilePath, JsonUtil.toJson(mValues));
            }
            catch (Exception e)
            {
                // A failed write is only logged and the value in memory stays changed, so the file
                // lags behind memory until the next successful save.
                log.Error("save failed: " + mFilePath, e);
            }
        }
    }
}
