// Stand-in for Unity's bridge to Java on Android (UnityEngine.AndroidJavaObject/AndroidJavaClass).
// Calls reach the plain stand-in of the device in stubs/Android/Device.cs by class and method name.
using System;
using System.Linq;
using System.Reflection;
using AndroidDevice;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject
    {
        internal object m_target;

        protected AndroidJavaObject(object target, bool wrap) { m_target = target; }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_target = Device.Create(className, Unwrap(args));
        }

        public void Call(string methodName, params object[] args) { Invoke(m_target, methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Wrap<ReturnType>(Invoke(m_target, methodName, args));
        }

        internal static ReturnType Wrap<ReturnType>(object value)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
                return (ReturnType)(object)(value == null ? null : new AndroidJavaObject(value, true));
            return (ReturnType)Convert.ChangeType(value, typeof(ReturnType));
        }

        static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).m_target : a).ToArray();
        }

        static object Invoke(object target, string methodName, object[] args)
        {
            args = Unwrap(args);
            // Picks the first public method with this name and argument count, without matching
            // argument types as Unity's lookup through JNI does, so overloads of equal arity can't
            // be told apart here.
            MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName);
            ParameterInfo[] parameters = method.GetParameters();
            object[] converted = args.Select((a, i) => a is IConvertible && parameters[i].ParameterType.IsPrimitive ? Convert.ChangeType(a, parameters[i].ParameterType) : a).ToArray();
            try
            {
                return method.Invoke(target, converted);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaClass(string className) : base((object)null, false) { m_className = className; }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Wrap<FieldType>(Device.GetStatic(m_className, fieldName));
        }
    }
}
