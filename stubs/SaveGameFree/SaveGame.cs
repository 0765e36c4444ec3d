// Stand-in for BayatGames' SaveGameFree: each identifier is one JSON file under
// Application.persistentDataPath. Game objects are written by value, with the public fields Unity
// would serialize; engine objects (sprites, renderers, transforms) are left out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new PublicFieldsResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        private static string PathOf(string identifier) => Path.Combine(Application.persistentDataPath, identifier + ".json");

        public static void Save<T>(string identifier, T obj)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(identifier), JsonConvert.SerializeObject(obj, typeof(T), settings));
        }

        public static T Load<T>(string identifier)
        {
            if (!File.Exists(PathOf(identifier)))
            {
                // A missing file gives default(T), which is null for a class; the library also has
                // a Load overload that takes the default value to return, and this stub lacks it.
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(identifier)), settings);
        }

        private class PublicFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    Type t = field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                    bool engineObject = typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(UnityEngine.Object).Assembly;
                    if (!engineObject)
                    {
                        members.Add(field);
                    }
                }
                return members;
            }
        }
    }
}
