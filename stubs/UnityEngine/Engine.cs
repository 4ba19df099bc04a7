// Stand-in for Unity's player loop: scene loading, the order of the messages Unity sends to
// behaviours, frames with fixed steps, coroutines, Instantiate and Destroy. The example program
// plays the rest of Unity's part: it builds each scene's objects through SceneBuilder and feeds
// frames and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<Action> s_later = new List<Action>();
        static readonly Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
        static Dictionary<FieldInfo, object> s_initialStatics;
        static bool s_building;
        static int s_pendingLevel = -1;
        static bool s_sceneLoaded;

        /// <summary>Places the objects of scene n, as Unity reads them from the scene file.</summary>
        public static Action<int> SceneBuilder;
        public static TextWriter Out = Console.Out;
        public static int frameCount;
        public static int loadedLevel = -1;
        /// <summary>
        /// Every frame lasts exactly this long, so Time.deltaTime never varies here, unlike Unity,
        /// where it follows the real duration of the last frame.
        /// </summary>
        public const float FrameDeltaTime = 1f / 30f;

        public static void Print(string line) { Out.WriteLine(line); }

        /// <summary>
        /// Puts every static field of the engine and of the given assemblies back to its value at
        /// the first call, as a new run of the app would have it.
        /// </summary>
        public static void Restart(params Assembly[] assemblies)
        {
            if (s_initialStatics == null)
            {
                s_initialStatics = new Dictionary<FieldInfo, object>();
                foreach (Assembly assembly in assemblies.Append(typeof(Engine).Assembly).Distinct())
                    foreach (Type type in assembly.GetTypes())
                        if (!type.IsGenericTypeDefinition && type != typeof(Engine))
                            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                                if (!f.IsLiteral && !f.IsInitOnly)
                                    s_initialStatics[f] = f.GetValue(null);
            }
            foreach (KeyValuePair<FieldInfo, object> entry in s_initialStatics)
                entry.Key.SetValue(null, entry.Value);
            s_objects.Clear();
            s_coroutines.Clear();
            s_pendingDestroy.Clear();
            s_later.Clear();
            s_pendingLevel = -1;
            s_sceneLoaded = false;
            frameCount = 0;
            loadedLevel = -1;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            go.m_awoken = !s_building;
        }

        /// <summary>Objects that take part in the scene: not destroyed and not prefabs.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            return s_objects.Where(go => !go.m_destroyed && !go.m_prefab).ToArray();
        }

        /// <summary>Marks an object and its children as a prefab, which takes no part in the scene.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.m_prefab = true;
            foreach (Transform child in go.transform.m_children)
                MakePrefab(child.gameObject);
        }

        /// <summary>Runs an action at the start of the next frame (a plugin's callback).</summary>
        public static void Later(Action action) { s_later.Add(action); }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            return go.m_components.OfType<MonoBehaviour>().ToArray();
        }

        static bool Alive(MonoBehaviour b)
        {
            // Only the object's own active flag counts, so a child of an inactive parent still
            // gets messages here, unlike Unity, where an object is live only when it and all its
            // parents are active.
            return !b.m_destroyed && !b.m_gameObject.m_destroyed && b.m_gameObject.m_active && !b.m_gameObject.m_prefab;
        }

        /// <summary>Calls a message by name on the behaviour's type, public or not, declared or inherited.</summary>
        public static object Send(MonoBehaviour b, string message, params object[] args)
        {
            string key = b.GetType().FullName + "." + message + "/" + args.Length;
            MethodInfo method;
            if (!s_messages.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                s_messages[key] = method;
            }
            if (method == null)
                return null;
            object result;
            try
            {
                result = method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // As Unity, an exception in a script is logged and the frame goes on.
                Print("Exception in " + b.GetType().Name + "." + message + ": " + e.InnerException);
                return null;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
                b.StartCoroutine(routine);
            return result;
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in LiveObjects())
                foreach (MonoBehaviour b in Behaviours(go))
                    if (Alive(b) && b.enabled)
                        Send(b, message, args);
        }

        //---------------- activation ----------------

        /// <summary>Awake then OnEnable for each behaviour of an active object that has not woken yet.</summary>
        static void Wake(GameObject go)
        {
            if (go.m_prefab || go.m_destroyed || !go.m_active)
                return;
            go.m_awoken = true;
            foreach (Component c in go.m_components.ToArray())
            {
                Animation anim = c as Animation;
                if (anim != null && anim.playAutomatically && anim.clip != null)
                    anim.Play(anim.clip.name);
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_awoken)
                    continue;
                b.m_awoken = true;
                Send(b, "Awake");
                if (Alive(b) && b.enabled)
                    Send(b, "OnEnable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_active == value)
                return;
            go.m_active = value;
            if (go.m_prefab || s_building)
                return;
            if (value)
            {
                MonoBehaviour[] awake = Behaviours(go).Where(b => b.m_awoken).ToArray();
                Wake(go);
                foreach (MonoBehaviour b in awake)
                    if (b.enabled && Alive(b))
                        Send(b, "OnEnable");
            }
            else
            {
                StopCoroutines(go);
                // Children are not visited, so their behaviours get no OnDisable here, unlike
                // Unity, which disables the behaviours of the whole hierarchy below a deactivated
                // object.
                foreach (MonoBehaviour b in Behaviours(go))
                    if (b.enabled && b.m_awoken)
                        Send(b, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
                FillSerializedFields(b);
            GameObject go = c.m_gameObject;
            if (!s_building && go.m_awoken && go.m_active && !go.m_prefab)
                Wake(go);
        }

        /// <summary>A public string or array field that the scene leaves unset is empty, as Unity's serializer leaves it.</summary>
        static void FillSerializedFields(MonoBehaviour b)
        {
            // Only public fields are filled, and only strings and arrays; Unity's serializer also
            // fills private fields marked SerializeField and List fields, so those stay null here.
            foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(b) != null || f.IsNotSerialized)
                    continue;
                if (f.FieldType == typeof(string))
                    f.SetValue(b, "");
                else if (f.FieldType.IsArray)
                    f.SetValue(b, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            }
        }

        //---------------- scenes ----------------

        public static void RequestLoad(int level) { s_pendingLevel = level; }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds scene n, wakes it and, after
        /// the first scene, sends OnLevelWasLoaded(n) to every behaviour.
        /// </summary>
        public static void LoadLevel(int level)
        {
            foreach (GameObject go in LiveObjects())
                if ((object)go.transform.m_parent == null && !go.m_keepOnLoad)
                    DestroyNow(go);
            int first = s_objects.Count;
            s_building = true;
            try
            {
                SceneBuilder(level);
            }
            finally
            {
                s_building = false;
            }
            loadedLevel = level;
            Print("Level " + level + " loaded");
            GameObject[] placed = s_objects.Skip(first).ToArray();
            foreach (GameObject go in placed)
                foreach (MonoBehaviour b in Behaviours(go))
                    FillSerializedFields(b);
            foreach (GameObject go in placed)
                if (!go.m_awoken)
                    Wake(go);
            if (s_sceneLoaded)
                Broadcast("OnLevelWasLoaded", level);
            s_sceneLoaded = true;
            ProcessDestroys();
        }

        //---------------- frames ----------------

        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameDeltaTime;
            Time.time += FrameDeltaTime;
            Action[] later = s_later.ToArray();
            s_later.Clear();
            foreach (Action action in later)
                action();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                ResumeCoroutines(true);
            }
            RunStarts();
            // LateUpdate is never sent here, unlike Unity, which sends it to every enabled
            // behaviour after Update in each frame.
            Broadcast("Update");
            foreach (GameObject go in LiveObjects())
                if (go.m_active)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is Animation)
                            ((Animation)c).Advance(Time.deltaTime);
            ResumeCoroutines(false);
            GUI.BeginFrame();
            // OnGUI is sent once per frame here, while Unity sends it once per GUI event, such as
            // layout and repaint, so several times a frame.
            Broadcast("OnGUI");
            GUI.EndFrame();
            Input.EndFrame();
            ProcessDestroys();
            if (s_pendingLevel >= 0)
            {
                int level = s_pendingLevel;
                s_pendingLevel = -1;
                LoadLevel(level);
            }
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            do
                Frame();
            while (Time.time < end - 1e-4f);
        }

        static void RunStarts()
        {
            foreach (GameObject go in LiveObjects())
                foreach (MonoBehaviour b in Behaviours(go))
                    if (!b.m_started && b.m_awoken && b.enabled && Alive(b))
                    {
                        b.m_started = true;
                        Send(b, "Start");
                    }
        }

        //---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.m_waitsForFixedUpdate = false;
            co.m_waitsFor = null;
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Print("Exception in coroutine of " + co.m_owner.GetType().Name + ": " + e);
                more = false;
            }
            if (!more)
            {
                co.m_done = true;
                s_coroutines.Remove(co);
                return;
            }
            object current = co.m_routine.Current;
            // Any yielded value other than the three types tested below, null included, resumes
            // after the next frame's Update; a WaitForEndOfFrame is therefore treated like null,
            // unlike Unity, which resumes it at the end of the current frame.
            co.m_resumeFrame = frameCount + 1;
            co.m_resumeTime = 0f;
            if (current is WaitForSeconds)
                co.m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds;
            else if (current is WaitForFixedUpdate)
                co.m_waitsForFixedUpdate = true;
            else if (current is Coroutine)
                co.m_waitsFor = (Coroutine)current;
        }

        static void ResumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_waitsForFixedUpdate != fixedStep)
                    continue;
                if (!fixedStep && (frameCount < co.m_resumeFrame || Time.time < co.m_resumeTime - 1e-4f))
                    continue;
                if (co.m_waitsFor != null && !co.m_waitsFor.m_done)
                    continue;
                Step(co);
            }
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (ReferenceEquals(co.m_owner.m_gameObject, go))
                {
                    co.m_done = true;
                    s_coroutines.Remove(co);
                }
        }

        //---------------- instantiate and destroy ----------------

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneHierarchy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Object clone in map.Values)
                if (clone is Component)
                    Remap((Component)clone, map);
            if (!s_building)
                foreach (Object clone in map.Values)
                    if (clone is GameObject)
                        Wake((GameObject)clone);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.m_active = source.m_active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.m_localPosition = source.transform.m_localPosition;
            copy.transform.m_localRotation = source.transform.m_localRotation;
            if ((object)parent != null)
            {
                copy.transform.m_parent = parent;
                parent.m_children.Add(copy.transform);
            }
            foreach (Component c in source.m_components.Skip(1))
            {
                Component clone = (Component)c.CloneShallow();
                clone.m_gameObject = copy;
                if (clone is MonoBehaviour)
                    ((MonoBehaviour)clone).m_awoken = ((MonoBehaviour)clone).m_started = false;
                clone.OnCloned();
                copy.m_components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.m_children)
                CloneHierarchy(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>References into the copied hierarchy point at the copies, as Unity's Instantiate does.</summary>
        static void Remap(Component clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    Object target;
                    if (value is Object && map.TryGetValue((Object)value, out target))
                        f.SetValue(clone, target);
                    else if (value is Object[])
                    {
                        Array array = (Array)((Array)value).Clone();
                        for (int i = 0; i < array.Length; i++)
                            if (array.GetValue(i) != null && map.TryGetValue((Object)array.GetValue(i), out target))
                                array.SetValue(target, i);
                        f.SetValue(clone, array);
                    }
                }
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj != null && !s_pendingDestroy.Contains(obj))
                s_pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object obj = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                if (obj is GameObject)
                    DestroyNow((GameObject)obj);
                else if (obj is Component && !obj.m_destroyed)
                {
                    Component c = (Component)obj;
                    DestroyBehaviour(c as MonoBehaviour);
                    c.m_destroyed = true;
                    c.m_gameObject.m_components.Remove(c);
                }
            }
        }

        static void DestroyBehaviour(MonoBehaviour b)
        {
            if (b == null || !b.m_awoken)
                return;
            if (b.m_gameObject.m_active && b.enabled)
                Send(b, "OnDisable");
            Send(b, "OnDestroy");
        }

        static void DestroyNow(GameObject go)
        {
            if (go.m_destroyed)
                return;
            foreach (Transform child in go.transform.m_children.ToArray())
                DestroyNow(child.gameObject);
            StopCoroutines(go);
            foreach (MonoBehaviour b in Behaviours(go))
                DestroyBehaviour(b);
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
                c.m_destroyed = true;
            if ((object)go.transform.m_parent != null)
                go.transform.m_parent.m_children.Remove(go.transform);
            s_objects.Remove(go);
        }
    }
}
