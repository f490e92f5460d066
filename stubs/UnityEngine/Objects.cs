// stand-in for the Unity engine: scene objects, components, input, time and sound, as the game's scripts call them
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Inactive objects are found too, unlike Unity's GameObject.Find, which returns only
        /// active ones.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            if (component is Transform replacing)
            {
                components.Remove(transform);
                transform = replacing;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched as well, unlike Unity, which skips inactive objects by
        /// default.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Positions are independent: moving a parent leaves its children where they are, unlike
        /// Unity, where children move with it.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 lossyScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(routine);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // a top-down orthographic camera: screen x and y map onto world x and z
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth, pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - pixelWidth / 2f) * unitsPerPixel, center.y - position.z, center.z + (position.y - pixelHeight / 2f) * unitsPerPixel);
        }
    }

    public class MeshRenderer : Component
    {
        public Bounds bounds;
    }

    public class SpriteRenderer : Component
    {
    }

    public class LineRenderer : Component
    {
        public Color startColor, endColor;
        private readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        // what it played last
        public AudioClip lastPlayed { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
            // isPlaying stays true until Stop, unlike Unity, where it turns false once the sound
            // ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    // the host moves and presses the mouse with SetMouse; down and up last one frame
    public static class Input
    {
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition;
        internal static bool held, down, up;

        /// <summary>
        /// The button number is ignored, so every button reports the same state, unlike Unity,
        /// which tracks each button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down;

        public static bool GetMouseButton(int button) => held;

        public static bool GetMouseButtonUp(int button) => up;

        public static void SetMouse(float x, float y, bool pressed)
        {
            mousePosition = new Vector3(x, y, 0);
            down |= pressed && !held;
            up |= !pressed && held;
            held = pressed;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
        public Color color;
    }
}
