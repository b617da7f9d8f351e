/*
 * Thin static wrappers over LitJson's JsonMapper: ToJson serializes any object to JSON text, and
 * FromJson<T> maps JSON text onto a new T.
 */
using LitJson;

namespace HotFix
{
    /// <summary>
    /// JSON 序列化（LitJson）
    /// </summary>
    public static class JsonUtil
    {
        public static string ToJson(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonMapper.ToObject<T>(json);
        }
    }
}
