// Stand-in for the Unity engine's bridges to the outside: AndroidJavaClass (it finds the C# stand-in
// of the named Java class, a static class of the same simple name among the loaded assemblies, and
// calls its static methods), WWW (file:// addresses only, since there is no network) and
// AssetBundle. Own code, written from the game's calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly Type standIn;

        /// <summary>
        /// Unlike Unity, which builds a Java object through JNI, this binds to a static C# class of
        /// that simple name in namespace AndroidJava, ignoring the arguments.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            standIn = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == simple && t.Namespace == "AndroidJava");
            if (standIn == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        object Call(string methodName, object[] args)
        {
            MethodInfo[] methods = standIn.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(x => x.Name == methodName).ToArray();
            MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == args.Length && !x.GetParameters().Any(p => p.IsDefined(typeof(ParamArrayAttribute))));
            if (m != null) return m.Invoke(null, args);
            m = methods.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].IsDefined(typeof(ParamArrayAttribute)));
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(null, new object[] { args.Cast<string>().ToArray() });
        }

        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Call(methodName, args); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWW : IDisposable
    {
        public string error;
        public byte[] bytes;
        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            if (url != null && url.StartsWith("file://") && File.Exists(url.Substring(7))) bytes = File.ReadAllBytes(url.Substring(7));
            else error = "Couldn't resolve host (no network)";
        }

        public Texture2D texture
        {
            get
            {
                if (bytes == null) return null;
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            // Unlike Unity, the bytes are ignored and no bundle is loaded.
            return new AssetBundleCreateRequest { isDone = true };
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILeaderboard { }
}
