// Part of the Unity engine stand-in: finds and calls the message methods of scripts by name, as
// Unity does (Awake, Start, Update, OnTriggerEnter2D...), public or not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, MethodInfo> _cache = new Dictionary<string, MethodInfo>();

        /// <summary>The method of that name taking argCount (0 or 1) arguments, else one taking the
        /// other count.</summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (_cache.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                    {
                        continue;
                    }
                    if (m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                    fallback = fallback ?? m;
                }
            }
            found = found ?? fallback;
            _cache[key] = found;
            return found;
        }

        /// <summary>Calls the message on the behaviour; a message that returns IEnumerator runs as a
        /// coroutine. Exceptions are logged, as Unity does, and do not stop the frame.</summary>
        internal static bool Send(MonoBehaviour behaviour, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo method = Find(behaviour.GetType(), name, hasArg ? 1 : 0);
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { arg };
                object result = method.Invoke(behaviour, args);
                if (result is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
