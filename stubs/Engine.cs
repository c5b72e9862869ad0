// Stand-in for the Unity engine: the player loop that Unity runs (plain 2D physics, Start, Update,
// coroutines, destroys), Instantiate's copies, and the few calls that the engine's own part makes:
// layer names, prefabs, frames, clicks and the sounds played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float deltaTime = 0.02f;
        public static List<GameObject> objects = new List<GameObject>();
        public static string[] layers = { "Default" };
        public static List<AudioClip> played = new List<AudioClip>();
        internal static List<GameObject> doomed = new List<GameObject>();
        private static int frame;
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public class Routine
        {
            public IEnumerator steps;
            public double wake;
        }

        private static double time
        {
            get { return frame * (double)deltaTime; }
        }

        // The components of type T on the scene's active objects.
        public static List<T> All<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        // Keeps the object out of the scene, as Unity keeps its assets: it neither updates nor collides.
        public static GameObject Prefab(GameObject go)
        {
            Remove(go, false);
            return go;
        }

        // Clicks the active, interactable button of that name; false when there is none.
        public static bool Click(string name)
        {
            var button = All<Button>().FirstOrDefault(b => b.gameObject.name == name && b.enabled && b.interactable);
            button?.onClick.Invoke();
            return button != null;
        }

        public static void Frame()
        {
            frame++;
            // There is one physics step per frame, with the fixed 0.02 s step. Unity runs physics
            // on its own fixed clock, which can take several steps or none in a frame.
            Physics();
            var scripts = All<MonoBehaviour>().Where(m => m.enabled).ToList();
            foreach (var script in scripts.Where(m => !m.started))
            {
                script.started = true;
                Send(script, "Start", null);
            }
            foreach (var script in scripts.Where(m => m.enabled && m.gameObject.activeInHierarchy))
                Send(script, "Update", null);
            // Coroutines on inactive objects only pause here and resume once the object is active
            // again; Unity stops a coroutine when its object is deactivated.
            foreach (var script in All<MonoBehaviour>())
            {
                foreach (var routine in script.routines.Where(r => r.wake <= time).ToList())
                {
                    script.routines.Remove(routine);
                    Resume(script, routine.steps);
                }
            }
            foreach (var go in doomed)
                Remove(go, true);
            doomed.Clear();
        }

        internal static void Resume(MonoBehaviour script, IEnumerator steps)
        {
            if (!steps.MoveNext())
                return;
            var seconds = steps.Current is WaitForSeconds wait ? wait.seconds : 0;
            script.routines.Add(new Routine { steps = steps, wake = time + Math.Max(seconds, deltaTime) - 1e-6 });
        }

        // Moves each body by its velocity and gravity, then checks its boxes against the others: a
        // trigger sends OnTriggerEnter2D once per entry; a solid box pushes the body out on the
        // shallower axis, stops it on that axis and sends OnCollisionEnter2D once per contact.
        private static void Physics()
        {
            var colliders = All<BoxCollider2D>().Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in All<Rigidbody2D>())
            {
                body.velocity.y += Physics2D.gravity.y * body.gravityScale * deltaTime;
                body.transform.position += (Vector3)body.velocity * deltaTime;
                foreach (var a in colliders.Where(c => c.gameObject == body.gameObject))
                {
                    foreach (var b in colliders.Where(c => c.gameObject != body.gameObject))
                    {
                        Vector3 pa = a.transform.position, pb = b.transform.position;
                        var overlapX = (a.size.x + b.size.x) / 2 - Math.Abs(pa.x - pb.x);
                        var overlapY = (a.size.y + b.size.y) / 2 - Math.Abs(pa.y - pb.y);
                        if (overlapX <= 0 || overlapY <= 0)
                            continue;
                        touching.Add((a, b));
                        var enter = !contacts.Contains((a, b));
                        if (a.isTrigger || b.isTrigger)
                        {
                            if (enter)
                            {
                                SendAll(a.gameObject, "OnTriggerEnter2D", b);
                                SendAll(b.gameObject, "OnTriggerEnter2D", a);
                            }
                            continue;
                        }
                        if (overlapX < overlapY)
                        {
                            body.transform.position += new Vector3(pa.x < pb.x ? -overlapX : overlapX, 0, 0);
                            body.velocity.x = 0;
                        }
                        else
                        {
                            body.transform.position += new Vector3(0, pa.y < pb.y ? -overlapY : overlapY, 0);
                            body.velocity.y = 0;
                        }
                        if (enter)
                        {
                            // These Collision2D values carry only the other object; Unity's also
                            // hold contact points and relative velocity.
                            SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                            SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                        }
                    }
                }
            }
            // Only entry messages exist here: a pair that stops touching just drops out of
            // contacts, with none of the OnTriggerExit2D or OnCollisionExit2D messages that Unity
            // sends.
            contacts = touching;
        }

        // Calls the script's method of that name, if it has one, as Unity sends its messages.
        private static void Send(MonoBehaviour script, string message, object argument)
        {
            var key = (script.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }

        private static void SendAll(GameObject go, string message, object argument)
        {
            foreach (var script in go.components.OfType<MonoBehaviour>().ToList())
                Send(script, message, argument);
        }

        // Sends OnEnable to an object that has just become active, and to its active children.
        internal static void Enable(GameObject go)
        {
            // OnEnable is sent only from SetActive. No script gets Awake here, nor OnEnable when
            // its object is created or instantiated, as Unity sends them.
            foreach (var script in go.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList())
                Send(script, "OnEnable", null);
            foreach (var child in go.transform.children.Where(t => t.gameObject.activeSelf).ToList())
                Enable(child.gameObject);
        }

        private static void Remove(GameObject go, bool destroy)
        {
            objects.Remove(go);
            go.destroyed = destroy;
            foreach (var child in go.transform.children)
                Remove(child.gameObject, destroy);
        }

        // Copies the object with its children and components, and points the copies' references
        // to parts of the original at the copied parts, as Unity does for prefabs.
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, parent, map);
            copy.name += "(Clone)";
            foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(component);
                        if (value != null && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
                        else if (value is Object[] array)
                        {
                            var copied = (Object[])array.Clone();
                            for (int i = 0; i < copied.Length; i++)
                                if (copied[i] != null && map.TryGetValue(copied[i], out var part))
                                    copied[i] = (Object)part;
                            field.SetValue(component, copied);
                        }
                    }
                }
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var part = component.Copy();
                part.gameObject = copy;
                if (part is MonoBehaviour script)
                {
                    script.started = false;
                    script.routines = new List<Routine>();
                }
                copy.components.Add(part);
                map[component] = part;
            }
            foreach (var child in original.transform.children.ToList())
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }
}
