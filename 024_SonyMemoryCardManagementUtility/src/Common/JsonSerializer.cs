/*
 * Parses JSON of one fixed shape: an object whose values are arrays of objects, each mapping names
 * to arrays of integers, such as {"a":[{"b":[1,2]}]}. A single JavaScriptSerializer instance
 * serves every call.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Sony.MemoryCardManagementUtility.Common
{
    public static class JsonSerializer
    {
        private static System.Web.Script.Serialization.JavaScriptSerializer serializer = new JavaScriptSerializer();

        private static string Serialize<T>(T obj)
        {
            string jsonStr = serializer.Serialize(obj);

            return jsonStr;
        }

        private static T Deserialize<T>(string jsonString)
        {
            T obj = serializer.Deserialize<T>(jsonString);

            return obj;
        }

        public static Dictionary<string, List<Dictionary<string, List<long>>>> GetJsonContent(string content)
        {
            // Malformed text throws from the serializer; nothing is caught here.
            return JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, List<long>>>>>(content);
        }
    }
}
