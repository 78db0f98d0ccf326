// Stand-in for the 2D game engine (UnityEngine): the members that src/ calls, doing their work on a
// plain scene of objects, plus the frame loop (Engine) that the start drives. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>The engine's player: the scene, the scenes it can load and the frame loop.</summary>
    public static class Engine {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string next;
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frame;

        class Routine {
            public Component owner;
            public IEnumerator steps;
            public float wake;
        }

        /// <summary>Every scene object goes and the named scene is built again.</summary>
        public static void Load(string name) {
            foreach (GameObject g in objects) {
                g.gone = true;
            }
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            next = null;
            scenes[name]();
        }

        public static void Frame() {
            List<MonoBehaviour> scripts = objects.Where(g => g.activeSelf)
                .SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in scripts) {
                if (!b.started) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in scripts) {
                if (b.enabled && b.gameObject.activeSelf) {
                    Call(b, "Update");
                }
            }
            List<Collider> colliders = objects.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Collider>()).ToList();
            // Only the trigger's own scripts get OnTriggerStay here. Unity also sends it to the
            // other collider's object.
            foreach (Collider trigger in colliders.Where(c => c.isTrigger)) {
                foreach (Collider other in colliders) {
                    if (other.gameObject != trigger.gameObject
                        && Vector3.Distance(other.transform.position, trigger.transform.position) < other.radius + trigger.radius) {
                        foreach (MonoBehaviour b in trigger.GetComponents<MonoBehaviour>()) {
                            Call(b, "OnTriggerStay", other);
                        }
                    }
                }
            }
            foreach (Routine r in routines.ToList()) {
                if (r.owner == null) {
                    routines.Remove(r);
                } else if (Time.time + 1e-4f >= r.wake) {
                    Step(r);
                }
            }
            foreach (GameObject g in doomed) {
                g.gone = true;
                objects.Remove(g);
            }
            doomed.Clear();
            if (next != null) {
                Load(next);
            }
            // Time.deltaTime is fixed at 1/60 and Time.time moves only here, after the frame, so
            // every frame is exactly 1/60 s. In Unity, deltaTime follows real frame times.
            Time.time = ++frame * Time.deltaTime;
        }

        static void Call(MonoBehaviour b, string method, params object[] args) {
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }

        /// <summary>Runs a coroutine up to its first yield, then on from frame to frame.</summary>
        internal static void Run(Component owner, IEnumerator steps) {
            Routine r = new Routine { owner = owner, steps = steps };
            if (Step(r)) {
                routines.Add(r);
            }
        }

        static bool Step(Routine r) {
            if (!r.steps.MoveNext()) {
                routines.Remove(r);
                return false;
            }
            r.wake = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : Time.deltaTime);
            return true;
        }
    }

    public class Object {
        public string name;
        internal bool gone;

        static bool IsNull(Object o) {
            return o is null || (o is Component c ? c.gameObject.gone : o.gone);
        }

        public static bool operator ==(Object a, Object b) {
            return IsNull(a) && IsNull(b) || ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        /// <summary>Copies a GameObject with all its components and their field values into the scene.</summary>
        public static Object Instantiate(Object original) {
            // Only a GameObject can be copied here, while Unity's Instantiate also takes a
            // component. Components are copied shallowly, so a list or dictionary field, such as
            // an Animator's bools, is shared by the original and every copy.
            GameObject from = (GameObject)original;
            GameObject copy = new GameObject(from.name + "(Clone)") { activeSelf = from.activeSelf };
            copy.components = from.components.Select(c => {
                Component k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                return k;
            }).ToList();
            return copy;
        }

        /// <summary>The object leaves the scene at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            // Only whole GameObjects can be destroyed here, and their children stay in the scene.
            // Unity's Destroy can also remove a single component, and it takes children along with
            // their parent.
            Engine.doomed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public bool activeSelf = true;

        /// <summary>A new object is put in the scene with a Transform of its own.</summary>
        public GameObject(string name) {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public Renderer renderer => GetComponent<Renderer>();

        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public void SetActive(bool value) {
            // Only the flag changes. Children stay active and no OnEnable or OnDisable is called,
            // unlike Unity.
            activeSelf = value;
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;
        public Camera camera => GetComponent<Camera>();

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() {
            return gameObject.GetComponents<T>();
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) {
            Engine.Run(this, routine);
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    /// <summary>A child's position follows its parent's position and scale.</summary>
    public class Transform : Component {
        Vector3 localPosition;
        Transform parentTransform;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent {
            get => parentTransform;
            set {
                Vector3 p = position;
                parentTransform = value;
                position = p;
            }
        }

        public Vector3 position {
            // There is no rotation, and only the direct parent's localScale scales the local
            // position. Unity applies rotation and the scales of every ancestor.
            get => parent == null ? localPosition : parent.position + Vector3.Scale(localPosition, parent.localScale);
            set => localPosition = parent == null ? value
                : Vector3.Scale(value - parent.position, new Vector3(1 / parent.localScale.x, 1 / parent.localScale.y, 1 / parent.localScale.z));
        }
    }

    public class Camera : Behaviour {
        public float orthographicSize;
    }

    public static class Screen {
        public static int width, height;
    }

    public static class Time {
        public static float time;
        public static float deltaTime = 1f / 60;
    }

    /// <summary>Overlap is a distance under the sum of the radii.</summary>
    public class Collider : Component {
        public float radius;
        public bool isTrigger;
    }

    public class CharacterController : Collider {
        public bool detectCollisions;

        public void Move(Vector3 motion) {
            // The move passes through everything, while Unity's CharacterController stops at
            // colliders.
            transform.position += motion;
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer {
        public Color color = new Color(1, 1, 1);
        public int sortingOrder;
    }

    public class ParticleSystem : Component {
        public struct Particle {
        }
    }

    /// <summary>Keeps the state and the parameters that it was told.</summary>
    public class Animator : Behaviour {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }

        public bool GetBool(string name) {
            return bools.TryGetValue(name, out bool value) && value;
        }

        public void Play(string stateName) {
            state = stateName;
        }
    }

    /// <summary>A device stand-in: nothing is heard, a line "sound: clip" is written when it starts.</summary>
    public class AudioSource : Behaviour {
        public string clip;
        public bool loop;
        public bool isPlaying;

        public void Play() {
            isPlaying = true;
            Console.WriteLine("sound: " + clip);
        }

        public void PlayDelayed(float delay) {
            Engine.Run(this, After(delay));
        }

        IEnumerator After(float delay) {
            yield return new WaitForSeconds(delay);
            Play();
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>Kept in a small text file in the working folder, a "key value" line each.</summary>
    public static class PlayerPrefs {
        const string file = "playerprefs.txt";
        static readonly Dictionary<string, float> unsaved = new Dictionary<string, float>();

        static Dictionary<string, float> Saved() {
            return !File.Exists(file) ? new Dictionary<string, float>()
                : File.ReadAllLines(file).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue) {
            return unsaved.TryGetValue(key, out float value) || Saved().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value) {
            unsaved[key] = value;
        }

        public static void Save() {
            Dictionary<string, float> all = Saved();
            foreach (KeyValuePair<string, float> p in unsaved) {
                all[p.Key] = p.Value;
            }
            unsaved.Clear();
            File.WriteAllLines(file, all.Select(p => p.Key + " " + p.Value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    public static class Application {
        /// <summary>The named scene is built afresh at the end of the frame.</summary>
        public static void LoadLevel(string name) {
            Engine.next = name;
        }
    }

    public enum KeyCode { A, D, S, W, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input {
        /// <summary>Set by the start each frame: the keys held and the buttons pressed on this frame.</summary>
        public static HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static HashSet<string> pressed = new HashSet<string>();

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool GetButtonDown(string buttonName) {
            return pressed.Contains(buttonName);
        }

        public static float GetAxis(string axisName) {
            // Keys give -1, 0 or 1 at once, with no smoothing, and any name other than
            // "Horizontal" reads the vertical keys. Unity smooths these axes and throws for an
            // axis name that is not set up.
            return axisName == "Horizontal" ? Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A)
                : Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
        }

        static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2) {
            return (GetKey(plus) || GetKey(plus2) ? 1 : 0) - (GetKey(minus) || GetKey(minus2) ? 1 : 0);
        }
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        /// <summary>Both ends can come.</summary>
        public static float Range(float min, float max) {
            // NextDouble stays below 1, so max itself never comes here, though Unity's float Range
            // can return it.
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>max is left out.</summary>
        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    public static class Mathf {
        public const float PI = MathF.PI;

        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>A zero vector normalizes to zero.</summary>
        public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v / v.magnitude : new Vector3();

        /// <summary>In degrees; 0 where either vector is zero.</summary>
        public static float Angle(Vector3 from, Vector3 to) {
            float m = from.magnitude * to.magnitude;
            return m < 1e-10f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / m, -1, 1)) * 180 / MathF.PI;
        }

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) {
            float n = Dot(planeNormal, planeNormal);
            return n < 1e-10f ? vector : vector - planeNormal * (Dot(vector, planeNormal) / n);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
    }
}
