// Stand-in for Unity's script runtimes: UnityScript.Lang (the dynamic Array and the enumeration
// helpers that converted UnityScript code calls) and the Boo.Lang.Runtime namespace.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array
    {
        readonly List<object> m_items = new List<object>();
        public int length { get { return m_items.Count; } }
        public object this[int index] { get { return m_items[index]; } set { m_items[index] = value; } }
        public void Push(object value) { m_items.Add(value); }
        public void RemoveAt(int index) { m_items.RemoveAt(index); }
    }

    public static class UnityRuntimeServices
    {
        public static IEnumerator GetEnumerator(object obj) { return ((IEnumerable)obj).GetEnumerator(); }

        /// <summary>Writes an enumerated value back; the enumerated objects here are references, so nothing is left to write.</summary>
        public static void Update(IEnumerator e, object value) { }
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices { }
}
