// Stand-in for the Unity engine: only the members that the scripts, the example and the tests call.
// It is not Unity. Stand-in only: Scene.Load() and Scene.RunFrame() do the host's part, loading an
// empty scene and running one frame (each new component's Start once, then every Update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's log types exist here, with Unity's values; Warning, Assert and Exception
    /// are missing.
    /// </summary>
    public enum LogType { Error = 0, Log = 3 }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        /// <summary>
        /// Settable here, while Unity's persistentDataPath and platform are read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = AppContext.BaseDirectory;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        internal static void Write(LogType type, object message)
        {
            Console.WriteLine(message);
            // The stack trace given to the log callback is always empty here, whereas Unity can
            // pass the caller's stack trace.
            Application.logCallback?.Invoke(message?.ToString(), string.Empty, type);
        }
    }

    public class Object
    {
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static Object FindObjectOfType(Type type)
        {
            return Scene.objects.SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }

        internal static bool Call(object target, string method, object value)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            return m != null;
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            Scene.objects.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Scene.objects.FirstOrDefault(o => o.name == name);
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour component in components.ToList())
            {
                received |= Call(component, methodName, value);
            }
            if (!received)
            {
                Debug.Write(LogType.Error, "SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class MonoBehaviour : Object
    {
        internal bool started;

        /// <summary>Runs the coroutine through, waiting on each enumerator (such as a WWW) it yields.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity, the routine runs to its end before this returns, nothing waits for a
            // frame, and no Coroutine is returned.
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator wait)
                {
                    StartCoroutine(wait);
                }
            }
        }
    }

    /// <summary>Stand-in only: the host's scene and frame loop.</summary>
    public static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>Destroys every object, as loading a new empty scene does.</summary>
        public static void Load()
        {
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
        }

        public static void RunFrame()
        {
            List<MonoBehaviour> components = objects.SelectMany(o => o.components).ToList();
            foreach (MonoBehaviour c in components.Where(c => !c.started))
            {
                c.started = true;
                Object.Call(c, "Start", null);
            }
            components.ForEach(c => Object.Call(c, "Update", null));
        }
    }

    /// <summary>There is no JVM here: a static call is reported through Debug.Log and does nothing more.</summary>
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass.CallStatic " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>Posts the form over HTTP; yielded from a coroutine, it waits for the answer.</summary>
    public class WWW : IEnumerator
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }

        public WWW(string url, WWWForm form)
        {
            request = Post(url, form);
        }

        async Task Post(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                else
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public object Current => null;

        public bool MoveNext()
        {
            // Blocks the thread until the request ends, where Unity's WWW lets the coroutine wait
            // across frames without blocking.
            request.Wait();
            return false;
        }

        public void Reset() { }
    }
}
