// Stand-in for the Unity player loop (headless): object registry, message calls in Unity's order
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, delayed Destroy,
// scene loading, and Instantiate's deep copy. Driven by UnityHost, the editor's and player's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at, int frame)> destroys = new List<(Object, float, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Exception> exceptions = new List<Exception>();
        internal static event Action FrameTick;
        internal static int suspend;
        internal static int? pendingScene;

        internal static void Reset()
        {
            foreach (var g in objects.ToList()) if (!g.destroyed) DestroyNow(g, false);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); exceptions.Clear();
            FrameTick = null; suspend = 0; pendingScene = null;
        }

        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed && g.inScene).ToList();

        internal static bool NeedsRect(Type t) =>
            t.Namespace == "UnityEngine.UI" || t == typeof(Canvas) || t == typeof(CanvasGroup) || t.IsSubclassOf(typeof(UI.Graphic));

        internal static void MakeRect(GameObject g)
        {
            var old = g.transform;
            var rt = new RectTransform { go = g, _localRotation = old._localRotation, _localScale = old._localScale };
            rt._anchoredPosition = new Vector2(old._localPosition.x, old._localPosition.y);
            rt._z = old._localPosition.z;
            rt._parent = old._parent;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { rt.children.Add(c); c._parent = rt; }
            g.components[0] = rt;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            methods[(type, name)] = m;
            return m;
        }

        internal static void Send(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            object r = Call(() => m.Invoke(mb, null));
            if (r is IEnumerator e && mb.go != null && mb.go.activeInHierarchy) StartCoroutine(mb, e);
        }

        internal static void SendWithArg(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = null;
            for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
            if (m != null) Call(() => m.Invoke(mb, new[] { arg }));
        }

        internal static object Call(Func<object> f)
        {
            try { return f(); }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                exceptions.Add(ex);
                Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>Runs Awake/OnEnable/OnDisable for a hierarchy whose active state may have changed.</summary>
        internal static void Activate(GameObject g)
        {
            if (suspend > 0 || g == null || g.destroyed) return;
            bool act = g.activeInHierarchy && g.inScene;
            foreach (var c in g.components.ToList())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (act && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                bool en = act && mb.enabled && !mb.destroyed && g.activeInHierarchy;
                if (en && !mb.enabledCalled) { mb.enabledCalled = true; Send(mb, "OnEnable"); }
                else if (!en && mb.enabledCalled) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
            }
            if (!act && g.wasActive)
                foreach (var c in g.components) if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            g.wasActive = act;
            foreach (var ch in g.transform.children.ToList()) Activate(ch.gameObject);
        }

        internal static void ActivateAll()
        {
            foreach (var g in objects.ToList()) if (!g.destroyed && g.transform.parent == null) Activate(g);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t) => destroys.Add((o, Time.time + t, t <= 0 ? Time.frameCount : -1));

        internal static void DestroyNow(Object o) => DestroyNow(o, true);
        static void DestroyNow(Object o, bool messages)
        {
            if (o == null || o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.children.ToList()) DestroyNow(ch.gameObject, messages);
                foreach (var c in g.components.ToList()) DestroyComponent(c, messages);
                g.destroyed = true;
                g.transform.destroyed = true;
                if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, along with the
                // children and the components' OnDisable and OnDestroy calls; Unity refuses to
                // destroy a Transform and only logs an error.
                if (c is Transform) { DestroyNow(c.gameObject, messages); return; }
                DestroyComponent(c, messages);
                c.go?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool messages)
        {
            if (c is Transform || c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled && messages) { mb.enabledCalled = false; Send(mb, "OnDisable"); }
                if (mb.awoken && messages) Send(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
            c.destroyed = true;
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static string IteratorMethodName(IEnumerator e)
        {
            if (e == null) return null;
            string n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            co.waitUntil = -1f; co.endOfFrame = false; co.waitFor = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception ex) { exceptions.Add(ex); Debug.LogException(ex); co.done = true; break; }
                if (co.done) break;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; break; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (cur is Coroutine other) { if (!other.done) co.waitFor = other; }
                else if (cur is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                else if (cur is WaitForEndOfFrame) co.endOfFrame = true;
                return;
            }
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.steppedFrame == Time.frameCount) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                if (co.waitUntil >= 0 && Time.time < co.waitUntil) continue;
                Step(co);
            }
        }

        internal static void ScheduleInvoke(MonoBehaviour mb, string method, float t) => invokes.Add((mb, method, Time.time + t));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.owner == mb && i.method == method);

        // ---- the frame ----
        internal static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            EventSystem.current?.Process();

            var live = objects.Where(g => !g.destroyed && g.inScene && g.activeInHierarchy)
                              .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in live)
                if (!mb.destroyed && mb.enabledCalled && !mb.started) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in live)
                if (!mb.destroyed && mb.enabledCalled && mb.started) Send(mb, "Update");

            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                // If the owner has no parameterless method of that name, the call is dropped here
                // with no message; Unity logs an error that the method couldn't be called.
                if (inv.owner && FindMethod(inv.owner.GetType(), inv.method) is MethodInfo m) Call(() => m.Invoke(inv.owner, null));
            }
            RunCoroutines(false);
            FrameTick?.Invoke();
            foreach (var mb in live)
                if (!mb.destroyed && mb.enabledCalled && mb.started) Send(mb, "LateUpdate");
            RunCoroutines(true);

            foreach (var d in destroys.Where(d => d.frame >= 0 ? d.frame <= Time.frameCount : d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            objects.RemoveAll(g => g.destroyed);

            if (pendingScene.HasValue)
            {
                int s = pendingScene.Value;
                pendingScene = null;
                LoadSceneNow(s);
            }
        }

        internal static void LoadSceneNow(int index)
        {
            foreach (var g in objects.ToList())
                if (!g.destroyed && g.inScene && g.transform.parent == null && !g.keptOnLoad) DestroyNow(g);
            destroys.RemoveAll(d => d.obj.destroyed);
            SceneManager.SetActive(index);
            suspend++;
            try { if (UnityHost.SceneBuilders.TryGetValue(SceneManager.GetActiveScene().name, out var b)) Call(() => { b(); return null; }); }
            finally { suspend--; }
            ActivateAll();
            SceneManager.RaiseLoaded();
        }
    }

    /// <summary>Object.Instantiate: a deep copy of the hierarchy with inspector fields copied and
    /// references inside the copy pointed at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is GameObject || original is Component)
            {
                GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>();
                GameObject copy;
                Engine.suspend++;
                try
                {
                    copy = CopyTree(srcGo, map);
                    copy.name = srcGo.name + "(Clone)";
                    foreach (var kv in map.ToList())
                        if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map);
                    if (parent != null) copy.transform.SetParent(parent, worldStays);
                    if (pos.HasValue) copy.transform.position = pos.Value;
                    if (rot.HasValue) copy.transform.rotation = rot.Value;
                }
                finally { Engine.suspend--; }
                Engine.Activate(copy);
                return original is GameObject ? copy : map[original];
            }
            // Any other object, such as a ScriptableObject, comes back as the same instance here,
            // unlike Unity, whose Instantiate returns a new copy of it.
            return original;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            g.activeSelfField = src.activeSelfField;
            g.tag = src.tag;
            if (src.transform is RectTransform) Engine.MakeRect(g);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g;
                g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.transform.children)
            {
                var cg = CopyTree(ch.gameObject, map);
                cg.transform._parent = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly HashSet<string> skip = new HashSet<string> { "go", "destroyed", "awoken", "started", "enabledCalled", "_parent", "_name" };

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.Fields(src.GetType()))
            {
                if (f.IsStatic || f.IsInitOnly || skip.Contains(f.Name)) continue;
                bool stub = f.DeclaringType.Assembly == typeof(Object).Assembly;
                if (!stub && !Serialization.IsSerialized(f)) continue;
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            // A value nested more than four levels below a component field is shared by the
            // original and the copy here; Unity's serializer goes on copying serializable classes
            // down to ten levels.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 4) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (v is Events.UnityEvent ev) return ev.Copy(o2 => map.TryGetValue(o2, out var m2) ? m2 : o2);
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = Activator.CreateInstance(t);
                foreach (var f in Serialization.Fields(t))
                    if (!f.IsStatic && !f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
