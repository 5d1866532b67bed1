// Stand-in for UnityEngine.AndroidJavaClass, AndroidJavaObject, AndroidJNI and jvalue (Unity's
// Android Java bridge): only the Java calls the game makes, answered with this machine's files.
// The activity's files folder is <Player.DataPath>/files, its assets are the files under
// Application.streamingAssetsPath. Raw JNI pointers are handles into a table.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Has only i and l as separate fields, whereas Unity's jvalue is a union in which every Java
    /// primitive and the object pointer share one slot.
    /// </summary>
    public struct jvalue
    {
        public int i;
        public nint l;
    }

    public class AndroidJavaObject : IDisposable
    {
        // The Java class name and the C# object standing for the Java one (a path, a stream).
        internal readonly string className;
        internal object target;
        private nint rawObject, rawClass;

        internal static AndroidJavaObject Wrap(object target, string className)
        {
            return new AndroidJavaObject(className, target, true);
        }

        private protected AndroidJavaObject(string className, object target, bool wrapped)
        {
            this.className = className;
            this.target = target;
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            // Builds only java.io.File from a path and FileOutputStream from a File, and any other
            // class or argument list throws, whereas Unity can construct any Java class.
            if (className == "java.io.File" && args.Length == 1 && args[0] is string path)
                target = path;
            else if (className == "java.io.FileOutputStream" && args.Length == 1 && args[0] is AndroidJavaObject file && file.className == "java.io.File")
                target = new FileStream((string)file.target, FileMode.Create, FileAccess.Write);
            else
                throw Unsupported("new " + className);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        /// <summary>
        /// Only UnityPlayer.currentActivity is known, and each call wraps a fresh activity object;
        /// any other field throws, where Unity reads the Java static field.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (FieldType)(object)Wrap(null, "android.app.Activity");
            throw Unsupported(fieldName);
        }

        public nint GetRawObject()
        {
            if (rawObject == 0)
                rawObject = AndroidJNI.Handle(this);
            return rawObject;
        }

        public nint GetRawClass()
        {
            if (rawClass == 0)
                rawClass = AndroidJNI.Handle(className);
            return rawClass;
        }

        // The Java object would be collected later; its stream is closed now.
        public void Dispose()
        {
            (target as Stream)?.Dispose();
        }

        /// <summary>
        /// Only the method names listed below answer, and any other one throws
        /// NotSupportedException, where Unity's bridge would call into Java.
        /// </summary>
        private object Invoke(string methodName, object[] args)
        {
            switch (className + "." + methodName)
            {
                case "android.app.Activity.getFilesDir":
                    // The app's folder holds files/ and lib/ (native libraries), as on the device.
                    string files = Path.Combine(Player.DataPath, "files");
                    Directory.CreateDirectory(files);
                    Directory.CreateDirectory(Path.Combine(Player.DataPath, "lib"));
                    return Wrap(files, "java.io.File");
                case "android.app.Activity.getAssets":
                    return Wrap(null, "android.content.res.AssetManager");
                case "java.io.File.getParentFile":
                    string parent = Path.GetDirectoryName(Path.GetFullPath((string)target));
                    return parent != null ? Wrap(parent, "java.io.File") : null;
                case "java.io.File.getAbsolutePath":
                    return Path.GetFullPath((string)target);
                case "android.content.res.AssetManager.open":
                    Stream asset = File.OpenRead(Path.Combine(Application.streamingAssetsPath, (string)args[0]));
                    return Wrap(asset, "java.io.InputStream");
                case "java.io.FileOutputStream.close":
                case "java.io.InputStream.close":
                    ((Stream)target).Dispose();
                    return null;
            }
            throw Unsupported(methodName);
        }

        internal static Exception Unsupported(string what)
        {
            return new NotSupportedException("Android stand-in: '" + what + "' is not available");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className, null, true)
        {
        }
    }

    public static class AndroidJNI
    {
        private static readonly Dictionary<nint, object> handles = new Dictionary<nint, object>();
        private static nint next = 1;

        static AndroidJNI()
        {
            Player.Resetting += () => handles.Clear();
        }

        internal static nint Handle(object value)
        {
            handles[next] = value;
            return next++;
        }

        private static T Get<T>(nint handle)
        {
            if (handles.TryGetValue(handle, out object value) && value is T t)
                return t;
            throw new ArgumentException("Android stand-in: invalid JNI reference " + handle);
        }

        public static nint NewByteArray(int size)
        {
            return Handle(new byte[size]);
        }

        public static nint NewGlobalRef(nint obj)
        {
            return Handle(Get<object>(obj));
        }

        public static void DeleteGlobalRef(nint obj)
        {
            handles.Remove(obj);
        }

        // A method ID is its class name, name and signature.
        public static nint GetMethodID(nint clazz, string name, string sig)
        {
            return Handle(Get<string>(clazz) + "." + name + sig);
        }

        // InputStream.read(byte[]): bytes read into the Java array, or -1 at the end.
        public static int CallIntMethod(nint obj, nint methodID, jvalue[] args)
        {
            AndroidJavaObject o = Get<AndroidJavaObject>(obj);
            string method = Get<string>(methodID);
            if (method != "java.io.InputStream.read([B)I")
                throw AndroidJavaObject.Unsupported(method);
            byte[] buffer = Get<byte[]>(args[0].l);
            int n = ((Stream)o.target).Read(buffer, 0, buffer.Length);
            return n == 0 && buffer.Length > 0 ? -1 : n;
        }

        // FileOutputStream.write(byte[]) and write(byte[], offset, length).
        public static void CallVoidMethod(nint obj, nint methodID, jvalue[] args)
        {
            AndroidJavaObject o = Get<AndroidJavaObject>(obj);
            string method = Get<string>(methodID);
            byte[] buffer = Get<byte[]>(args[0].l);
            Stream stream = (Stream)o.target;
            if (method == "java.io.FileOutputStream.write([B)V")
                stream.Write(buffer, 0, buffer.Length);
            else if (method == "java.io.FileOutputStream.write([BII)V")
                stream.Write(buffer, args[1].i, args[2].i);
            else
                throw AndroidJavaObject.Unsupported(method);
        }
    }
}
