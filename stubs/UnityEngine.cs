// Stands in for the Unity engine: turns about the vertical only, sphere colliders (a cast from inside misses), asset bundles in text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        /// <summary>
        /// Only tests for null; Unity's operator also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = original.Copy();
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
    }
    public class GameObject : Object
    {
        public static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];
        public int layer;
        public string tag;
        public bool activeSelf { get; private set; } = true;
        public GameObject(string name = null)
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string value) => tag == value;
        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) where T : Component => transform.TryGetComponent(out component);
        public T GetComponentInChildren<T>() where T : Component => transform.GetComponentInChildren<T>();
        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name) { layer = layer, tag = tag, activeSelf = activeSelf };
            copy.components.Clear();
            foreach (Component c in components) copy.Attach(c.Clone());
            foreach (Transform child in transform) child.gameObject.Copy().transform.parent = copy.transform;
            return copy;
        }
    }
    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) where T : Component => component = GetComponent<T>();
        /// <summary>
        /// Searches inactive objects too, while Unity's default skips components on inactive
        /// objects.
        /// </summary>
        public Component GetComponentInChildren(Type type) => gameObject.components.FirstOrDefault(type.IsInstanceOfType) ?? transform.children.Select(c => c.GetComponentInChildren(type)).FirstOrDefault(c => c);
        public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
        /// <summary>
        /// Shallow: a clone's reference fields, such as a LineRenderer's position array or a beam's
        /// hit lists, stay shared with the original, whereas Unity's Instantiate gives the copy its
        /// own.
        /// </summary>
        internal Component Clone() => (Component)MemberwiseClone();
    }
    public class MonoBehaviour : Component
    {
    }
    public class Transform : Component, IEnumerable
    {
        public Transform parent;
        internal List<Transform> children => GameObject.all.Select(g => g.transform).Where(t => t.parent == this).ToList();
        internal Vector3 localPosition;
        internal Quaternion localRotation;
        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? new Quaternion { yaw = -parent.rotation.yaw } * (value - parent.position) : value;
        }
        public Quaternion rotation
        {
            get => new Quaternion { yaw = (parent ? parent.rotation.yaw : 0) + localRotation.yaw };
            set => localRotation.yaw = value.yaw - (parent ? parent.rotation.yaw : 0);
        }
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public void LookAt(Vector3 worldPosition) => rotation = new Quaternion { yaw = (float)Math.Atan2(worldPosition.x - position.x, worldPosition.z - position.z) };
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new Vector3();
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        /// <summary>
        /// A zero vector gives NaN components here; Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }
    public struct Quaternion
    {
        internal float yaw;
        public static Quaternion identity => new Quaternion();
        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(v.x * (float)Math.Cos(q.yaw) + v.z * (float)Math.Sin(q.yaw), v.y, v.z * (float)Math.Cos(q.yaw) - v.x * (float)Math.Sin(q.yaw));
    }
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static float MoveTowards(float current, float target, float maxDelta) => current + Clamp(target - current, -maxDelta, maxDelta);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }
    public static class Time
    {
        /// <summary>
        /// Settable so a host can choose each frame's length; Unity's is read-only.
        /// </summary>
        public static float deltaTime = 0.02f;
    }
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
    public struct LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }, layerName);
    }
    public class AudioSource : Component
    {
        public float pitch = 1;
    }
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }
    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
    public class Collider : Component
    {
        public float radius = 0.5f;
    }
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => (hitInfo = SphereCastAll(origin, 0, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault()).collider;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            // Filters on activeSelf only, so children of an inactive parent still get hit, unlike
            // Unity, which skips objects inactive in the hierarchy.
            foreach (Collider c in GameObject.all.Where(g => g.activeSelf && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider>()))
            {
                Vector3 m = origin - c.transform.position;
                float r = c.radius + radius, b = Vector3.Dot(m, d), e = Vector3.Dot(m, m) - r * r, t = -b - (float)Math.Sqrt(b * b - e);
                // e > 0 drops colliders that already enclose the origin; Unity's SphereCastAll
                // reports those at distance zero.
                if (e > 0 && t > 0 && t <= maxDistance) hits.Add(new RaycastHit { point = origin + d * t, distance = t, collider = c });
            }
            return hits.ToArray();
        }
    }
    public class AssetBundle : Object
    {
        internal static List<AssetBundle> loaded = new List<AssetBundle>();
        string[] lines;
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle { lines = File.ReadAllLines(path).Skip(1).ToArray() };
            loaded.Add(bundle);
            return bundle;
        }
        public string[] GetAllAssetNames() => lines.Where(l => !l.StartsWith(" ")).ToArray();
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;
        public Object LoadAsset(string name)
        {
            int i = Array.IndexOf(lines, name.ToLowerInvariant());
            if (i < 0) return null;
            // Each load builds fresh objects registered in GameObject.all, so they join casts and
            // the hierarchy like scene objects, unlike Unity's loaded assets, which stay outside
            // any scene.
            GameObject asset = new GameObject(lines[i]);
            while (++i < lines.Length && lines[i].StartsWith(" "))
            {
                string[] words = lines[i].Trim().Split(' ');
                GameObject child = new GameObject(words[0]);
                child.transform.parent = asset.transform;
                foreach (string type in words.Skip(1)) child.AddComponent(Type.GetType(type) ?? Type.GetType("UnityEngine." + type));
            }
            return asset;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Completes at once by asking every loaded bundle for the key, where Unity's Addressables
        /// resolve keys through their catalog.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string key) => new AsyncOperationHandle<T> { result = AssetBundle.loaded.Select(b => b.LoadAsset(key)).OfType<T>().FirstOrDefault() };
    }
    public class AsyncOperationHandle<T>
    {
        internal T result;
        public T WaitForCompletion() => result;
    }
}
