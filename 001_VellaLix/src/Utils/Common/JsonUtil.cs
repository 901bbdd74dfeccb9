using System;
using log4net;
using Newtonsoft.Json;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// JSON helpers over Newtonsoft.Json. Null, empty or unparsable text gives null (or default)
    /// instead of an exception, because callers parse values that may be missing.
    /// </summary>
    public class JsonUtil
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JsonUtil));

        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static object toObject(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject(json, type);
            }
            catch (JsonException e)
            {
                log.Info("toObject failed for " + type.Name + ": " + e.Message);
                return null;
            }
        }

        public static T toObject<T>(string json)
        {
            object obj = toObject(json, typeof(T));
            return obj == null ? default(T) : (T)obj;
        }
    }
}
