// stand-in for the Unity engine: the scene and its frame loop, which the host and the tests call
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // below this speed a body stops
        private const float STOP_SPEED = 0.05f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<(IEnumerator routine, float resumeAt)> coroutines = new List<(IEnumerator, float)>();
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // a fresh, empty scene
        public static void Clear()
        {
            objects.Clear();
            started.Clear();
            coroutines.Clear();
            touching.Clear();
            Time.time = 0f;
            Input.SetMouse(0, 0, false);
            Input.down = Input.up = false;
        }

        // one frame: Start on new behaviours, Update, the coroutines that are due, then a physics step
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Only Start and Update are sent; Awake and OnEnable never are, unlike Unity, which
            // calls them when a component is added to an active object.
            foreach (MonoBehaviour behaviour in Behaviours().Where(started.Add))
            {
                SendMessage(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                SendMessage(behaviour, "Update");
            }
            foreach (var due in coroutines.Where(c => c.resumeAt <= Time.time).ToList())
            {
                coroutines.Remove(due);
                StartCoroutine(due.routine);
            }
            Step(deltaTime);
            Input.down = Input.up = false;
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Any yielded value other than WaitForSeconds, such as a nested coroutine, resumes
                // on the next frame, whereas Unity waits for a nested coroutine to finish.
                coroutines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
            }
        }

        internal static IEnumerable<Collider> Colliders() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>());

        private static List<MonoBehaviour> Behaviours() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        // messages reach private methods too, as in the engine
        private static void SendMessage(Component receiver, string message, params object[] arguments)
        {
            MethodInfo method = receiver.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        private static void SendMessage(GameObject receiver, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in receiver.components.OfType<MonoBehaviour>().ToList())
            {
                SendMessage(behaviour, message, argument);
            }
        }

        private static void Step(float deltaTime)
        {
            List<Rigidbody> bodies = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic).ToList();
            foreach (Rigidbody body in bodies)
            {
                body.transform.position += body.velocity * deltaTime;
                body.velocity *= System.Math.Max(0f, 1f - body.drag * deltaTime);
                if (body.velocity.magnitude < STOP_SPEED)
                {
                    body.velocity = Vector3.zero;
                }
            }

            List<SphereCollider> balls = bodies.Select(b => b.GetComponent<SphereCollider>()).Where(s => s != null).ToList();
            List<Collider> withoutBody = Colliders().Where(c => c.GetComponent<Rigidbody>() == null).ToList();
            for (int i = 0; i < balls.Count; i++)
            {
                Rigidbody a = balls[i].GetComponent<Rigidbody>();
                // two balls that touch and approach exchange their velocities along the line of their centres
                for (int j = i + 1; j < balls.Count; j++)
                {
                    Rigidbody b = balls[j].GetComponent<Rigidbody>();
                    Vector3 line = balls[j].transform.position - balls[i].transform.position;
                    float approach = Vector3.Dot(a.velocity - b.velocity, line.normalized);
                    if (line.magnitude < balls[i].radius + balls[j].radius && approach > 0)
                    {
                        // The exchange ignores mass, as if both balls weighed the same, unlike
                        // Unity, whose contacts take each body's mass into account.
                        a.velocity -= approach * line.normalized;
                        b.velocity += approach * line.normalized;
                        SendMessage(a.gameObject, "OnCollisionEnter", new Collision(b.transform));
                        SendMessage(b.gameObject, "OnCollisionEnter", new Collision(a.transform));
                    }
                }

                // a ball coming into a collider without a body: a trigger, or a contact that bounces the ball
                // by the collider's bounciness, or lets it through when it has none
                foreach (Collider collider in withoutBody)
                {
                    Vector3 center = balls[i].transform.position;
                    bool overlaps = collider.Overlaps(center, balls[i].radius);
                    Vector3 normal = (center - collider.ClosestPoint(center)).normalized;
                    float into = Vector3.Dot(a.velocity, normal);
                    if (overlaps && !collider.isTrigger && collider.bounciness > 0 && into < 0)
                    {
                        a.velocity -= (1f + collider.bounciness) * into * normal;
                    }
                    if (!overlaps)
                    {
                        touching.Remove((balls[i], collider));
                    }
                    else if (touching.Add((balls[i], collider)))
                    {
                        if (collider.isTrigger)
                        {
                            SendMessage(collider.gameObject, "OnTriggerEnter", balls[i]);
                        }
                        else
                        {
                            SendMessage(collider.gameObject, "OnCollisionEnter", new Collision(balls[i].transform));
                        }
                    }
                }
            }
        }
    }
}
