/*
 * Tells ILRuntime how interpreted script types that implement IEnumerator are exposed to CLR code.
 * BaseCLRType names the interface and AdaptorType names IEnumeratorObjectAdaptor.Adaptor.
 * CreateCLRInstance wraps each interpreted instance in that adaptor together with its AppDomain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime;
using ILRuntime.Reflection;

/// <summary>
/// IEnumerator 的跨域继承适配器
/// </summary>
public class InterfaceCrossBindingAdaptor : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(IEnumerator);
        }
    }

    public override Type AdaptorType
    {
        get
        {
            return typeof(IEnumeratorObjectAdaptor.Adaptor);
        }
    }

    public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
    {
        return new IEnumeratorObjectAdaptor.Adaptor(appdomain, instance);
    }
}
