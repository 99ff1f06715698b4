using Newtonsoft.Json;

namespace ToolHelper.Serializa
{
    /// <summary>
    /// JSON 序列化帮助类（遵循 DataContract/DataMember 名称）
    /// </summary>
    public static class SerializerHelper
    {
        /// <summary>
        /// With DateParseHandling.None, date-like JSON strings stay strings instead of becoming
        /// DateTime. Text therefore round-trips unchanged. The settings object is shared and never
        /// modified.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None
        };

        /// <summary>
        /// JSON 字符串转换为对象
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>
        /// 对象转换为 JSON 字符串
        /// </summary>
        public static string SerializerObject(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
