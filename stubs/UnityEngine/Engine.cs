// Stands in for the Unity engine so that src/ builds and runs here; no part of the game.
// The frame loop: lifecycle calls, coroutines, time, input and 2D trigger physics, with the
// calls a host uses to start a world, hold or press keys and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public static class Engine {
        internal class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static double time;

        /// <summary>
        /// Starts an empty world at time 0 with no key held.
        /// </summary>
        public static void NewWorld() {
            roots.Clear();
            routines.Clear();
            touching.Clear();
            Input.held.Clear();
            Input.pressed.Clear();
            Input.horizontal = Input.vertical = 0;
            time = 0;
            Time.time = Time.deltaTime = 0;
        }

        public static void Hold(KeyCode key, bool held) {
            if(held) {
                Input.held.Add(key);
            } else {
                Input.held.Remove(key);
            }
        }

        /// <summary>
        /// The key counts as pressed in the next frame only.
        /// </summary>
        public static void Press(KeyCode key) {
            Input.pressed.Add(key);
        }

        /// <summary>
        /// One frame: physics, then Start and Update, then the coroutines that are due.
        /// </summary>
        public static void Frame(float seconds) {
            time += seconds;
            Time.time = (float)time;
            Time.deltaTime = seconds;
            Input.horizontal = Input.Smooth(Input.horizontal, Input.GetAxisRaw("Horizontal"), seconds);
            Input.vertical = Input.Smooth(Input.vertical, Input.GetAxisRaw("Vertical"), seconds);
            Physics(seconds);
            MonoBehaviour[] behaviours = Live<MonoBehaviour>().ToArray();
            foreach(MonoBehaviour b in behaviours.Where(b => !b.started)) {
                if(Runs(b)) {
                    b.started = true;
                    b.Call("Start");
                }
            }
            foreach(MonoBehaviour b in behaviours) {
                if(Runs(b)) b.Call("Update");
            }
            foreach(Routine r in routines.ToArray()) {
                if(routines.Contains(r) && r.due <= time) Step(r);
            }
            Input.pressed.Clear();
        }

        private static bool Runs(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>
        /// The components of type T on active objects, in tree order.
        /// </summary>
        internal static IEnumerable<T> Live<T>() {
            return roots.ToArray().SelectMany(t => t.gameObject.GetComponentsInChildren<T>()).ToList();
        }

        /// <summary>
        /// Calls Awake once on each component of an object and its children that is now active in
        /// the hierarchy.
        /// </summary>
        internal static void Wake(GameObject go) {
            if(!go.activeInHierarchy) return;
            foreach(MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
                if(!b.awoken) {
                    b.awoken = true;
                    b.Call("Awake");
                }
            }
            foreach(Transform child in go.transform.children.ToArray()) {
                Wake(child.gameObject);
            }
        }

        /// <summary>
        /// Runs a coroutine to its next yield: WaitForSeconds waits that much game time, anything
        /// else one frame.
        /// </summary>
        internal static void Step(Routine r) {
            routines.Remove(r);
            if(!r.owner.gameObject.activeInHierarchy || !r.body.MoveNext()) return;
            // A little slack, so that sums of frame lengths reach the wait.
            r.due = r.body.Current is WaitForSeconds w ? time + w.seconds - 1e-4 : time + 1e-6;
            routines.Add(r);
        }

        internal static void EndRoutines() {
            routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Moves each rigidbody by its velocity, then sends OnTriggerEnter2D and OnTriggerExit2D
        /// to both objects of each pair, one with a rigidbody, whose enabled boxes start or stop
        /// overlapping.
        /// </summary>
        private static void Physics(float seconds) {
            foreach(Rigidbody2D body in Live<Rigidbody2D>()) {
                body.transform.position += new Vector3(body.velocity.x, body.velocity.y) * seconds;
            }
            Collider2D[] colliders = Live<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach(Collider2D a in colliders) {
                foreach(Collider2D b in colliders) {
                    if(a.id < b.id && a.gameObject != b.gameObject && Overlap(a, b)
                        && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)) {
                        now.Add((a, b));
                    }
                }
            }
            var before = touching;
            touching = now;
            foreach(var pair in now.Where(p => !before.Contains(p))) Send("OnTriggerEnter2D", pair);
            foreach(var pair in before.Where(p => !now.Contains(p))) Send("OnTriggerExit2D", pair);
        }

        private static bool Overlap(Collider2D a, Collider2D b) {
            Vector3 d = a.transform.position - b.transform.position;
            return Math.Abs(d.x) < (a.size.x + b.size.x) / 2 && Math.Abs(d.y) < (a.size.y + b.size.y) / 2;
        }

        private static void Send(string message, (Collider2D a, Collider2D b) pair) {
            foreach(var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) }) {
                foreach(MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
                    if(self.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy) m.Call(message, other);
                }
            }
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode {
        Space, T, Y, LeftArrow, RightArrow, UpArrow, DownArrow
    }

    public static class Input {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static float horizontal;
        internal static float vertical;

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static float GetAxisRaw(string axis) {
            bool h = axis == "Horizontal";
            return (held.Contains(h ? KeyCode.RightArrow : KeyCode.UpArrow) ? 1 : 0)
                - (held.Contains(h ? KeyCode.LeftArrow : KeyCode.DownArrow) ? 1 : 0);
        }

        /// <summary>
        /// Smoothed as by Unity's default input settings: moves toward the raw value by 3 a second
        /// and snaps to 0 when the direction turns.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Horizontal" ? horizontal : vertical;

        internal static float Smooth(float current, float target, float seconds) {
            if(current * target < 0) current = 0;
            float step = 3 * seconds;
            return current < target ? Math.Min(current + step, target) : Math.Max(current - step, target);
        }
    }
}
