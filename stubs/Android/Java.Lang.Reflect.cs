// Stand-in for the Android platform: java.lang.reflect (Field, Method) over .NET reflection of the peers.
using System.Linq;
using System.Reflection;

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        readonly FieldInfo field;

        internal Field(FieldInfo field)
        {
            this.field = field;
        }

        public bool Accessible { get; set; }

        /// <summary>
        /// A value that is not a Java.Lang.Object gives null here, unlike Java, which returns
        /// primitives boxed.
        /// </summary>
        public Java.Lang.Object Get(Java.Lang.Object obj) => Check().GetValue(obj) as Java.Lang.Object;

        public void Set(Java.Lang.Object obj, Java.Lang.Object value) => Check().SetValue(obj, value);

        FieldInfo Check() => Accessible || field.IsPublic ? field : throw new ReflectiveOperationException("Cannot access field " + field.Name);
    }

    public sealed class Method : Java.Lang.Object
    {
        readonly MethodInfo method;

        internal Method(MethodInfo method)
        {
            this.method = method;
        }

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args)
        {
            var target = method.IsStatic ? null : receiver;
            return method.Invoke(target, args.Cast<object>().ToArray()) as Java.Lang.Object;
        }
    }
}
