// Stand-in for ILRuntime's IMethod and CLRMethod: a reflected method of the natively run module or of CLR code.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ILRuntime.CLR.TypeSystem;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        int ParameterCount { get; }

        List<IType> Parameters { get; }
    }

    public class CLRMethod : IMethod
    {
        readonly AppDomain appdomain;
        readonly MethodInfo method;

        public CLRMethod(AppDomain appdomain, MethodInfo method)
        {
            this.appdomain = appdomain;
            this.method = method;
        }

        public MethodInfo MethodInfo
        {
            get { return method; }
        }

        public int ParameterCount
        {
            get { return method.GetParameters().Length; }
        }

        public List<IType> Parameters
        {
            get { return method.GetParameters().Select(p => appdomain.GetType(p.ParameterType)).ToList(); }
        }

        public IType[] GenericArguments
        {
            get
            {
                if (!method.IsGenericMethod || method.IsGenericMethodDefinition)
                {
                    return null;
                }
                return method.GetGenericArguments().Select(t => appdomain.GetType(t)).ToArray();
            }
        }
    }
}
