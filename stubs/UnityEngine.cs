// Stand-in for the Unity engine: the UnityEngine types that the game's scripts use, plain and
// small, so that the scripts build and run without Unity. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, an object tests false once it is destroyed.
        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Engine.Copy(original, parent);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The rotation is ignored, as these transforms have none; Unity applies it to the
            // copy.
            var copy = Engine.Copy(original, null);
            copy.transform.position = position;
            return copy;
        }

        // Removed at the end of the frame.
        public static void Destroy(GameObject o)
        {
            Engine.doomed.Add(o);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public void SetActive(bool value)
        {
            // Deactivating sends nothing here; Unity sends OnDisable to the object's enabled
            // scripts.
            var was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy)
                Engine.Enable(this);
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Engine.Routine> routines = new List<Engine.Routine>();

        // Runs the coroutine at once up to its first yield, as Unity does.
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        // No rotation or scale: a child sits at its parent's position plus its local position.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public static Vector2 zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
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

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        // Equal within 1e-5, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return Distance(a, b) < 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && this == v;
        }

        public override int GetHashCode()
        {
            return (x, y, z).GetHashCode();
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        // Lands on the target once it is within one step.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            return current + (target - current) * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity = new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        // Reads the layer names that the engine's part gives in Engine.layers; -1 when unknown.
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(Engine.layers, layerName);
        }
    }

    public static class Mathf
    {
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // max is never returned here, as NextDouble stays below 1; Unity's float Range can
            // return max.
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Camera : Behaviour
    {
        public int cullingMask = -1;
        public Color backgroundColor;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public string sortingLayerName = "Default";
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // No sound here: what is played is listed in Engine.played.
        public void Play()
        {
            Engine.played.Add(clip);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            // Only the collider's own object is searched here; Unity also attaches a collider to a
            // Rigidbody2D on a parent.
            get { return GetComponent<Rigidbody2D>(); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        // The first collider on the mask's layers whose box comes within the radius of the point.
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            // Disabled colliders are found here too, and only box colliders are tested; Unity's
            // query skips disabled colliders and tests every shape.
            foreach (var collider in Engine.All<BoxCollider2D>())
            {
                var p = collider.transform.position;
                var dx = Math.Max(Math.Abs(point.x - p.x) - collider.size.x / 2, 0);
                var dy = Math.Max(Math.Abs(point.y - p.y) - collider.size.y / 2, 0);
                if ((layerMask & 1 << collider.gameObject.layer) != 0 && dx * dx + dy * dy <= radius * radius)
                    return collider;
            }
            return null;
        }
    }

    public static class Input
    {
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            // An axis that was never set gives 0 here; Unity throws ArgumentException for an axis
            // missing from its Input Manager.
            return axes.TryGetValue(axisName, out var value) ? value : 0;
        }

        // The engine's part: holds an axis at a value until it is set again.
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Keeps its strings in a file in the working directory, one "key<TAB>value" a line.
    public static class PlayerPrefs
    {
        private const string Path = "PlayerPrefs.txt";

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(Path))
                return new Dictionary<string, string>();
            return File.ReadAllLines(Path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            var prefs = Load();
            // Each SetString rewrites the file at once; Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            prefs[key] = value;
            File.WriteAllLines(Path, prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static void DeleteAll()
        {
            File.Delete(Path);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        // Ends the game's run: whoever runs the frames listens to quitting and stops.
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}
