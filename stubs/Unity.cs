// Stand-in for the Unity engine pieces the plugin touches: an object tree, component messages,
// coroutines, sprites and a UnityWebRequest doing a real HTTP GET. Nothing is rendered.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode { LeftAlt, RightAlt }

    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;
        public static Vector2 one => new(1, 1);
        public static Vector2 operator *(Vector2 v, float d) => new(v.x * d, v.y * d);
        public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1})");
    }

    public struct Rect(float x, float y, float width, float height)
    {
        public Vector2 size => new(width, height);
    }

    public class Object
    {
        public string name = "";

        /// <summary>
        /// Only a null reference is false here. In Unity an object destroyed with Destroy also
        /// tests false, while this stub's Destroy just sends OnDestroy and leaves the object true.
        /// </summary>
        public static implicit operator bool(Object exists) => exists is not null;

        /// <summary>Sends OnDestroy to a game object's components.</summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.Components.ForEach(c => MonoBehaviour.Send(c, "OnDestroy"));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new();

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = new Transform(this, parent);
            Components.Add(transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Sends the new component Awake and Start as the engine would.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            MonoBehaviour.Send(component, "Awake");
            // Start runs right away here, whereas Unity calls Start later, just before the
            // component's first Update.
            MonoBehaviour.Send(component, "Start");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new();

        internal Transform(GameObject owner, Transform parent)
        {
            gameObject = owner;
            parent?._children.Add(this);
        }

        public Transform Find(string path) =>
            path.Split('/').Aggregate(this, (t, n) => t?._children.FirstOrDefault(c => c.gameObject.name == n));
    }

    public class AsyncOperation
    {
        internal Task Task;
    }

    public class MonoBehaviour : Component
    {
        private static readonly List<IEnumerator> Running = new();

        internal static void Send(Component c, string message) =>
            c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(c, null);

        public void StartCoroutine(IEnumerator routine)
        {
            Running.Add(routine);
            Step(routine);
        }

        private static void Step(IEnumerator routine)
        {
            if (!routine.MoveNext())
                Running.Remove(routine);
        }

        /// <summary>Frames until no coroutine is left, each waiting on the operation it yielded.</summary>
        public static void RunCoroutines()
        {
            while (Running.Count > 0)
            {
                var routine = Running[0];
                (routine.Current as AsyncOperation)?.Task.Wait();
                Step(routine);
            }
        }
    }

    public class Texture2D(int width, int height) : Object
    {
        public int width = width, height = height;

        /// <summary>PNG only; the size comes from its header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unity's LoadImage also accepts JPG and decodes the pixels; this one keeps no pixel
            // data.
            byte[] signature = [0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10];
            if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature))
                return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        /// <summary>
        /// The pivot is dropped here, whereas Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect };
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component;
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest(string url) : IDisposable
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        internal byte[] Data;
        public int timeout;
        public int redirectLimit = 32;
        public Result result { get; private set; }
        public string error { get; private set; }

        public AsyncOperation SendWebRequest() => new() { Task = Task.Run(Fetch) };

        private async Task Fetch()
        {
            using var client = new HttpClient(new HttpClientHandler { MaxAutomaticRedirections = Math.Max(redirectLimit, 1) });
            // A timeout of 0 falls back to 100 seconds here, whereas Unity applies no timeout at
            // 0. A redirectLimit of 0 still allows one redirect here, whereas Unity then follows
            // none.
            client.Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : 100);
            try
            {
                using var response = await client.GetAsync(url);
                Data = await response.Content.ReadAsByteArrayAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new(uri);
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(www.Data) ? texture : null;
        }
    }
}
