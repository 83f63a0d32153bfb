// Stand-in for the Unity engine (UnityEngine), which can't be had here: plain objects, components,
// the frame loop, input, resources and prefs, with only the members the game calls. Engine is the
// host's side, which Unity's player does and no script calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            // Only a GameObject can be cloned here; Unity also accepts a component, clones its
            // object and returns the copy's component, where this cast throws.
            GameObject copy = ((GameObject)(Object)original).Clone(map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component component)
                    component.Remap(map);
            }
            foreach (Object clone in map.Values)
            {
                if (clone is MonoBehaviour behaviour)
                    behaviour.Send("Awake");
            }
            return (T)(Object)copy;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            // Frame destroys only GameObjects when the time comes, so destroying a component does
            // nothing here, whereas Unity removes that component.
            Engine.doomed.Add((obj, Engine.time + t));
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.live.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.live.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent as Unity sends them; Frame
        /// simply skips Start and Update on inactive objects.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            GameObject copy = (GameObject)Copy();
            map[this] = copy;
            copy.components = new List<Component>();
            foreach (Component component in components)
            {
                Component clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            copy.transform.children = new List<Transform>();
            foreach (Transform child in transform.children)
            {
                Transform clone = child.gameObject.Clone(map).transform;
                clone.parentTransform = copy.transform;
                copy.transform.children.Add(clone);
            }
            Engine.live.Add(copy);
            return copy;
        }

        internal void Unlist()
        {
            Engine.live.Remove(this);
            foreach (Transform child in transform.children)
                child.gameObject.Unlist();
        }

        internal void DestroyNow()
        {
            destroyed = true;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
                behaviour.Send("OnDestroy");
            transform.parent = null;
            Engine.live.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // Points references to the original's own parts at the clone's parts.
        internal void Remap(Dictionary<Object, Object> map)
        {
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is Object obj && map.ContainsKey(obj))
                        field.SetValue(this, map[obj]);
                    else if (value is Object[] array)
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.ContainsKey(array[i]))
                                copy.SetValue(map[array[i]], i);
                        }
                        field.SetValue(this, copy);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Send(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
            }
        }

        public Vector3 position
        {
            // Parent rotation and scale are ignored here, unlike Unity, where a turned or scaled
            // parent turns or scales its children's offsets.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(localEulerAngles); }
        }

        /// <summary>
        /// Angles are simply added and can grow past 360, unlike Unity, which rotates by a
        /// quaternion and reads back angles from 0 to 360.
        /// </summary>
        public void Rotate(float x, float y, float z)
        {
            localEulerAngles += new Vector3(x, y, z);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public float magnitude
        {
            get { return MathF.Sqrt(x * x + y * y + z * z); }
        }

        public Vector3 normalized
        {
            get { return magnitude > 1e-5f ? this * (1f / magnitude) : zero; }
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Exact here, unlike Unity, whose == counts vectors within a tiny distance of each other
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 v && this == v; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        /// <summary>
        /// Leaves out z, unlike Unity's ToString, which prints all three parts.
        /// </summary>
        public override string ToString() { return $"({x:0.0},{y:0.0})"; }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion { eulerAngles = euler };
        }
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static Color green { get { return new Color(0f, 1f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 1f, 0f); } }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Atan2(float y, float x)
        {
            return MathF.Atan2(y, x);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in a file of key=value lines, so that saved values outlast a run.
    public static class PlayerPrefs
    {
        public static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        internal static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                return values ??= File.Exists(file)
                    ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                    : new Dictionary<string, int>();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out Object asset) ? asset : null;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool pressed, wasPressed, nextPressed;

        /// <summary>
        /// Only button 0 exists here; any other button reads as never pressed, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed && !wasPressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !pressed && wasPressed; }
    }

    // An orthographic camera looking along +z: orthographicSize world units from the middle of the
    // screen to its top edge.
    public class Camera : Component
    {
        public float orthographicSize = 3f;
        public int pixelWidth = 1000;
        public int pixelHeight = 600;

        float Unit
        {
            get { return pixelHeight / 2f / orthographicSize; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + new Vector3((p.x - pixelWidth / 2f) / Unit, (p.y - pixelHeight / 2f) / Unit, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(d.x * Unit + pixelWidth / 2f, d.y * Unit + pixelHeight / 2f, 0f);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray { origin = ScreenToWorldPoint(p) };
        }
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public static class Physics
    {
        // The nearest active box under the ray, which runs along +z from its origin.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 d = box.transform.position - ray.origin;
                // Only BoxColliders are seen, as unrotated and unscaled boxes, and the ray's way
                // is fixed; Unity's Raycast follows the ray's direction and sees every collider
                // shape.
                if (MathF.Abs(d.x) <= box.size.x / 2f && MathF.Abs(d.y) <= box.size.y / 2f && d.z >= 0f && d.z <= maxDistance)
                {
                    maxDistance = d.z;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        public Material[] materials;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    // There is no sound device: playing a clip writes its name.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public void Play()
        {
            Console.WriteLine("♪ " + clip.name);
        }
    }

    public static class Engine
    {
        public const float FRAME = 0.02f;
        internal static List<GameObject> live = new List<GameObject>();
        internal static List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static float time;

        // A prefab or clip that Resources.Load finds; a prefab is an asset, so its scripts never run.
        public static void Register(string path, Object asset)
        {
            Resources.assets[path] = asset;
            (asset as GameObject)?.Unlist();
        }

        // The mouse for the next frame.
        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.nextPressed = pressed;
        }

        // One fixed step and one Update on every active object, then the destroys that are due.
        public static void Frame()
        {
            Input.wasPressed = Input.pressed;
            Input.pressed = Input.nextPressed;
            Time.deltaTime = FRAME;
            Each("FixedUpdate");
            Each("Update");
            time += FRAME;
            foreach ((Object obj, float at) in doomed.ToArray())
            {
                if (at <= time + FRAME / 2f)
                {
                    doomed.Remove((obj, at));
                    if (obj is GameObject go && !go.destroyed)
                        go.DestroyNow();
                }
            }
        }

        static void Each(string method)
        {
            foreach (GameObject go in live.ToArray())
            {
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!go.activeInHierarchy || go.destroyed)
                        break;
                    if (!behaviour.started)
                    {
                        behaviour.started = true;
                        behaviour.Send("Start");
                    }
                    behaviour.Send(method);
                }
            }
        }

        // A new run: no objects, assets, input or loaded prefs.
        public static void Reset()
        {
            live.Clear();
            doomed.Clear();
            Resources.assets.Clear();
            PlayerPrefs.values = null;
            Input.pressed = Input.wasPressed = Input.nextPressed = false;
            time = 0f;
        }
    }
}
