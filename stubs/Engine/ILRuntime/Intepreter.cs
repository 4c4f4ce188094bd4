// Stand-in for ILRuntime's ILTypeInstance and ILIntepreter: an instance wraps the real object of the natively run module.
using System.Collections.Generic;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Stack;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.Runtime.Intepreter
{
    public class ILTypeInstance
    {
        readonly ILType type;
        readonly object instance;

        public ILTypeInstance(ILType type, object instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public ILType Type
        {
            get { return type; }
        }

        public object CLRInstance
        {
            get { return instance; }
        }
    }

    public unsafe class ILIntepreter
    {
        readonly AppDomain domain;

        public ILIntepreter(AppDomain domain)
        {
            this.domain = domain;
        }

        public AppDomain AppDomain
        {
            get { return domain; }
        }

        public static StackObject* Minus(StackObject* a, int b)
        {
            return a - b;
        }

        public void Free(StackObject* esp)
        {
            esp->ObjectType = ObjectTypes.Null;
            esp->Value = 0;
        }

        public static StackObject* PushObject(StackObject* esp, IList<object> mStack, object obj)
        {
            if (obj == null)
            {
                esp->ObjectType = ObjectTypes.Null;
            }
            else
            {
                // Every non-null value, ints included, takes an mStack slot here. ILRuntime's
                // PushObject stores primitives inline in the slot when not boxing.
                esp->ObjectType = ObjectTypes.Object;
                esp->Value = mStack.Count;
                mStack.Add(obj);
            }
            return esp + 1;
        }
    }
}
