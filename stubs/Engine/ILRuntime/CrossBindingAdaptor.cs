// Stand-in for ILRuntime's CrossBindingAdaptor and ValueTypeBinder bases (kept by the AppDomain stand-in; the module runs natively).
using System;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }

        public abstract Type AdaptorType { get; }

        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public abstract class ValueTypeBinder
    {
    }

    public abstract class ValueTypeBinder<T> : ValueTypeBinder where T : struct
    {
    }
}
