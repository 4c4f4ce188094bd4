// Stand-in for ILRuntime's ILRuntime.Reflection types: a module type whose fields get and set through an ILTypeInstance.
using System;
using System.Globalization;
using System.Reflection;
using ILRuntime.Runtime;

namespace ILRuntime.Reflection
{
    public class ILRuntimeType : TypeDelegator
    {
        public ILRuntimeType(Type type) : base(type)
        {
        }

        /// <summary>
        /// Only this overload wraps the field. GetFields and the other member lookups come straight
        /// from the delegated CLR type, whereas ILRuntime's reflection type returns its own field
        /// infos from them.
        /// </summary>
        public override FieldInfo GetField(string name, BindingFlags bindingAttr)
        {
            var field = base.GetField(name, bindingAttr);
            return field == null ? null : new ILRuntimeFieldInfo(field);
        }
    }

    public class ILRuntimeFieldInfo : FieldInfo
    {
        readonly FieldInfo inner;

        public ILRuntimeFieldInfo(FieldInfo field)
        {
            inner = field;
        }

        public override FieldAttributes Attributes
        {
            get { return inner.Attributes; }
        }

        public override RuntimeFieldHandle FieldHandle
        {
            get { return inner.FieldHandle; }
        }

        public override Type FieldType
        {
            get { return inner.FieldType; }
        }

        public override Type DeclaringType
        {
            get { return inner.DeclaringType; }
        }

        public override string Name
        {
            get { return inner.Name; }
        }

        public override Type ReflectedType
        {
            get { return inner.ReflectedType; }
        }

        public override object GetValue(object obj)
        {
            return inner.GetValue(inner.DeclaringType.CheckCLRTypes(obj));
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, CultureInfo culture)
        {
            inner.SetValue(inner.DeclaringType.CheckCLRTypes(obj), inner.FieldType.CheckCLRTypes(value), invokeAttr, binder, culture);
        }

        public override object[] GetCustomAttributes(bool inherit)
        {
            return inner.GetCustomAttributes(inherit);
        }

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            return inner.GetCustomAttributes(attributeType, inherit);
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return inner.IsDefined(attributeType, inherit);
        }
    }
}
