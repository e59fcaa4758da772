/*
 * Reads and writes one object graph with BinaryFormatter, to one of two files under the persistent
 * data path. The _perm flag picks user.data when true and game.data when false. Loading runs
 * through a binder that refuses any type outside a small allowed set, and any failure to read
 * gives null.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class MySerializer
{
    private static string gameDataPath
    {
        get
        {
            return (Application.persistentDataPath + "/game.data");
        }
    }

    private static string userDataPath
    {
        get
        {
            return (Application.persistentDataPath + "/user.data");
        }
    }

    // Only lets the game's own save types and plain value and collection types out of a save file
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            // A type name that cannot be resolved fails the same way as a disallowed one:
            // deserialization stops with a SerializationException, which Load catches.
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type not allowed in save data: " + typeName);
            return type;
        }

        /// <summary>
        /// Checks recursively. An array is judged by its element type. A generic type needs a
        /// definition from System.Collections.Generic, Nullable&lt;&gt; or this assembly, plus
        /// allowed arguments, so List&lt;string&gt; passes but a List of a type from another
        /// assembly fails.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                if (definition.Namespace != "System.Collections.Generic" && definition != typeof(Nullable<>)
                    && definition.Assembly != typeof(MySerializer).Assembly)
                    return false;
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                        return false;
                }
                return true;
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan)
                || type.Assembly == typeof(MySerializer).Assembly;
        }
    }

    public static T Load<T>(bool _perm) where T: class
    {
        string path = string.Empty;
        if (_perm)
            path = userDataPath;
        else
            path = gameDataPath;
        if (File.Exists(path))
        {
            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Binder = new SaveDataBinder();
                    // A missing file, a thrown exception or a stored object that is not a T all
                    // give null, so callers must handle null.
                    return formatter.Deserialize(stream) as T;
                }
            }
            catch(System.Exception e)
            {
                Debug.Log(e.Message);
            }
            
        }
        return null;
    }

    public static void Save<T>(T data, bool _perm) where T: class
    {
        string path = string.Empty;
        if (_perm)
            path = userDataPath;
        else
            path = gameDataPath;
        using (Stream stream = File.OpenWrite(path))
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, data);
        }
        // Marks the file hidden once the stream has been closed.
        File.SetAttributes(path, FileAttributes.Hidden);
    }
}
