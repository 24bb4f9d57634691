/*
 * Wraps Json.NET to turn objects into JSON text and back into a typed object, a typed list or the
 * shape of a sample object.
 */
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;

namespace MIVELIX.DLL.Comm
{
    public class JsonHelper
    {
        /// <summary>
        /// 将C#对象序列化为Json字符串
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string SerializeObject(object o)
        {
            string json = JsonConvert.SerializeObject(o);
            return json;
        }

        /// <summary>
        /// 反序列化Json到给定的对象
        /// </summary>
        /// <param name="json">Json ,不能为空</param>
        /// <returns></returns>
        public static T DeserializeJsonToObject<T>(string json)
            where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);

            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            // A JSON null yields null, and the 'as' cast gives null rather than throwing, so
            // callers must check for null.
            T t = o as T;

            return t;
        }

        /// <summary>
        /// 反序列化Json到给定的对象
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static List<T> DeserializeJsonToList<T>(string json)
            where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);

            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
            List<T> list = o as List<T>;
            return list;
        }

        /// <summary>
        /// 解析匿名对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="anonymousTypeObject"></param>
        /// <returns></returns>
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            // The sample object supplies T, which lets an anonymous type be the target.
            T t = JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
            return t;
        }
    }
}
