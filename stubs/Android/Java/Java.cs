// Stand-in for Java.Lang / Java.Lang.Reflect / Java.IO of Mono.Android: Java objects, the reflection MainActivity's helpers name, and files.
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IDisposable
    {
        internal object Value;

        public Object() { }
        /// <summary>
        /// The ownership argument is ignored, while Mono.Android uses it to decide who releases the
        /// handle.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
        internal Object(object value) { Value = value; }

        public IntPtr Handle { get; }

        internal static Object Wrap(object value) => value as Object ?? (value == null ? null : new Object(value));

        public static explicit operator int[](Object value) => (int[])value.Value;
        public static explicit operator bool(Object value) => (bool)value.Value;

        /// <summary>
        /// Does nothing here, while Mono.Android's Dispose releases the object's JNI handle.
        /// </summary>
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public partial class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public partial class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string name) : base(name) { }
    }

    public sealed partial class Class : Object
    {
        readonly Type _type;
        Class(Type type) { _type = type; }

        // The device runs no Java class loader: only managed types named by their full name are found.
        public static Class ForName(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            return type == null ? throw new ClassNotFoundException(className) : new Class(type);
        }

        public Reflect.Field GetField(string name) =>
            new Reflect.Field(_type.GetField(name) ?? throw new Exception("NoSuchFieldException: " + name));

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes) =>
            new Reflect.Method(_type.GetMethod(name, parameterTypes.Select(c => c._type).ToArray()) ?? throw new Exception("NoSuchMethodException: " + name));
    }
}

namespace Java.Lang.Reflect
{
    public partial class AccessibleObject : Java.Lang.Object
    {
        public bool Accessible { get; set; }

        public static void SetAccessible(AccessibleObject[] array, bool flag)
        {
            foreach (var o in array) o.Accessible = flag;
        }
    }

    public sealed partial class Field : AccessibleObject
    {
        readonly FieldInfo _field;
        internal Field(FieldInfo field) { _field = field; }
        public Java.Lang.Object Get(Java.Lang.Object obj) => Java.Lang.Object.Wrap(_field.GetValue(obj?.Value ?? obj));
    }

    public sealed partial class Method : AccessibleObject
    {
        readonly MethodInfo _method;
        internal Method(MethodInfo method) { _method = method; }
        /// <summary>
        /// Errors inside the invoked method come out as .NET's TargetInvocationException, not
        /// Java's InvocationTargetException.
        /// </summary>
        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args) =>
            Java.Lang.Object.Wrap(_method.Invoke(obj?.Value ?? obj, args.Select(a => a?.Value ?? a).ToArray()));
    }
}

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}
