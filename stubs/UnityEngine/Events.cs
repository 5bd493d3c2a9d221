// Stands in for Unity's events (UnityEngine.Events): UnityEvent with 0-2 arguments, runtime listeners and persistent (serialized) calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Calls set up in a scene or prefab: an object and a method name.</summary>
        [SerializeField] internal List<(Object target, string method)> m_PersistentCalls = new List<(Object, string)>();

        protected readonly List<Delegate> m_Calls = new List<Delegate>();

        /// <summary>Removes the runtime listeners only; persistent calls stay.</summary>
        public void RemoveAllListeners() => m_Calls.Clear();

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in m_PersistentCalls.ToArray())
            {
                if (target == null) continue;
                var go = target as GameObject;
                var receivers = go != null ? go.GetComponents<Component>().Cast<object>().Prepend(go) : new object[] { target };
                foreach (var r in receivers)
                {
                    // Unity binds each persistent call to one method on one object by name and
                    // parameter types; this stub tries the GameObject and then each of its
                    // components, and takes the first public instance method with that name and
                    // either the event's argument count or none, without checking the argument
                    // types.
                    var m = r.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                        .FirstOrDefault(x => x.Name == method && (x.GetParameters().Length == args.Length || x.GetParameters().Length == 0));
                    if (m == null) continue;
                    try
                    {
                        m.Invoke(r, m.GetParameters().Length == 0 ? new object[0] : args);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    break;
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction call) => m_Calls.Remove(call);
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => m_Calls.Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => m_Calls.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => m_Calls.Remove(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (UnityAction<T0, T1> call in m_Calls.ToArray()) call(arg0, arg1);
        }
    }
}
