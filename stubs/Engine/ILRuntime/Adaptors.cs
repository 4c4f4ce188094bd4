// Stand-in for ILRuntime's cross-binding adaptors and value type binders the client registers (the module runs natively, so its objects are already CLR objects).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public class MonoBehaviourAdapter : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get { return typeof(MonoBehaviour); }
    }

    public override Type AdaptorType
    {
        get { return typeof(MonoBehaviour); }
    }

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        // Returns the object the instance already wraps. An ILRuntime adapter would instead build
        // a new adaptor object around the instance.
        return instance.CLRInstance;
    }
}

public class CoroutineAdapter : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get { return typeof(IEnumerator<object>); }
    }

    public override Type AdaptorType
    {
        get { return typeof(IEnumeratorObjectAdaptor.Adaptor); }
    }

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        return new IEnumeratorObjectAdaptor.Adaptor(appdomain, instance);
    }
}

public static class IEnumeratorObjectAdaptor
{
    public class Adaptor : IEnumerator<object>
    {
        readonly IEnumerator target;

        public Adaptor(AppDomain appdomain, ILTypeInstance instance)
        {
            target = (IEnumerator)instance.CLRInstance;
        }

        public object Current
        {
            get { return target.Current; }
        }

        public bool MoveNext()
        {
            return target.MoveNext();
        }

        public void Reset()
        {
            target.Reset();
        }

        public void Dispose()
        {
            (target as IDisposable)?.Dispose();
        }
    }
}

public class Vector3Binder : ValueTypeBinder<Vector3>
{
}

public class QuaternionBinder : ValueTypeBinder<Quaternion>
{
}

public class Vector2Binder : ValueTypeBinder<Vector2>
{
}
