// Stand-in for UnityEngine.AndroidJavaObject (no Android device here): calls go to AndroidDevice.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string ClassName;
        internal readonly Dictionary<string, object> Fields;

        /// <summary>
        /// The arguments are ignored here, whereas Unity passes them to the Java class's
        /// constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) : this(className, new Dictionary<string, object>()) { }
        internal AndroidJavaObject(string className, Dictionary<string, object> fields) { ClassName = className; Fields = fields; }

        public void Call(string methodName, params object[] args) { AndroidDevice.Invoke(this, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Invoke(this, methodName, args); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.Invoke(this, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)Convert(AndroidDevice.Invoke(this, methodName, args), typeof(T)); }
        public T Get<T>(string fieldName) { return Fields.TryGetValue(fieldName, out var value) ? (T)value : (T)AndroidDevice.Invoke(this, fieldName, new object[0]); }
        public T GetStatic<T>(string fieldName) { return (T)Convert(AndroidDevice.Invoke(this, fieldName, new object[0]), typeof(T)); }
        /// <summary>
        /// This does nothing here, whereas Unity's Dispose releases the reference to the Java
        /// object.
        /// </summary>
        public void Dispose() { }

        private static object Convert(object value, Type type)
        {
            return value == null || type.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, type);
        }
    }
}
