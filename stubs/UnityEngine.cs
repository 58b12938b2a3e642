// Stand-in for the Unity engine (UnityEngine): plain objects that let the scripts run outside Unity.
// Nothing is rendered; the host program (example/) sets Time and Input each frame and calls the scripts.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null check; Unity also treats a destroyed object as false.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>Copies a GameObject with its components and children under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Every copy keeps the original name, whereas Unity appends (Clone) to the top copy's
            // name.
            GameObject copy = new GameObject(original.name);
            copy.components.Clear();
            foreach (Component c in original.components)
            {
                Component k = c.Clone();
                k.gameObject = copy;
                copy.components.Add(k);
            }
            copy.transform = (Transform)copy.components[0];
            copy.SetActive(original.activeSelf);
            foreach (Transform child in original.transform.children.ToArray())
                Instantiate(child.gameObject, copy.transform);
            copy.transform.parent = parent;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; }
        public GameObject gameObject { get { return this; } }

        /// <summary>A RectTransform among components takes the place of the Transform, as on a UI object.</summary>
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            activeSelf = true;
            transform = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            foreach (Type t in componentTypes)
                if (t != typeof(RectTransform)) Add((Component)Activator.CreateInstance(t));
        }

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : class { return components.Find(c => c is T) as T; }

        public List<T> GetComponents<T>() where T : class
        {
            return components.FindAll(c => c is T).ConvertAll(c => c as T);
        }

        public T GetComponentInChildren<T>() where T : class
        {
            // Inactive children are searched too, unlike Unity, which skips inactive objects by
            // default.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        internal virtual Component Clone() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Camera : Behaviour { }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Keeps localPosition, so the world position follows the new parent, while Unity's
                // parent setter keeps the world position instead.
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        /// <summary>World position: the parents' positions added up (rotation and scale are not applied).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Matches direct children by exact name only; Unity's Transform.Find also takes paths such
        /// as "a/b".
        /// </summary>
        public Transform Find(string childName) { return children.Find(c => c.gameObject.name == childName); }
        /// <summary>
        /// Adds to the stored Euler angles with no wrapping, so values can pass 360, unlike Unity,
        /// whose eulerAngles read back within 0 to 360.
        /// </summary>
        public void Rotate(Vector3 eulers) { localRotation = Quaternion.Euler(localRotation.eulerAngles + eulers); }

        internal override Component Clone()
        {
            Transform t = (Transform)base.Clone();
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return string.Format("({0:0.00}, {1:0.00})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
    }

    /// <summary>A plain rotation that keeps its Euler angles.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity { get { return new Quaternion(); } }
        public static Quaternion Euler(float x, float y, float z) { return Euler(new Vector3(x, y, z)); }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { eulerAngles = euler }; }
        /// <summary>
        /// Prints the Euler angles, whereas Unity's Quaternion prints its x, y, z and w components.
        /// </summary>
        public override string ToString() { return eulerAngles.ToString(); }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public enum KeyCode { Escape }

    /// <summary>What was released in this frame; the host sets it and clears it after the frame.</summary>
    public static class Input
    {
        public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static HashSet<int> mouseButtonsUp = new HashSet<int>();
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return mouseButtonsUp.Contains(button); }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host then calls OnApplicationQuit and ends.</summary>
        public static bool quitRequested;
        public static void Quit() { quitRequested = true; }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// One fixed resolution, unlike Unity, which lists the display's supported modes.
        /// </summary>
        public static Resolution[] resolutions = { new Resolution { width = 1920, height = 1080 } };
        public static int width, height;
        public static bool fullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Max is never returned here, unlike Unity's float Range, which includes it; there is no
        /// int overload.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag and plays nothing; isPlaying stays true until Stop or Pause, while in
        /// Unity it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    /// <summary>
    /// Keeps its speed, parameters and current state. Which state an int parameter's value leads to
    /// ("param=value" to state name) is filled in by whoever builds the scene, as a controller asset would be.
    /// </summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public string state;
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetFloat(string param, float value) { parameters[param] = value; }

        public void SetInteger(string param, int value)
        {
            parameters[param] = value;
            string next;
            // The state changes at once inside the call, unlike Unity, which moves between states
            // in later frames; SetFloat and speed change no state here.
            if (transitions.TryGetValue(param + "=" + value, out next)) state = next;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public AnimatorStateInfo(string state) { this.state = state; }
        /// <summary>
        /// Matches only the bare state name, unlike Unity, which also accepts the layer-qualified
        /// name.
        /// </summary>
        public bool IsName(string name) { return name == state; }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json matches names regardless of case and reads any JSON, unlike Unity's
        /// JsonUtility, which is case-sensitive and needs an object at the top.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }
}
