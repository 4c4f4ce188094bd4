// Stand-in for ILRuntime's ILRuntime.Runtime.Extensions: hands CLR code the real object behind an ILTypeInstance.
using System;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime
{
    public static class Extensions
    {
        public static object CheckCLRTypes(this Type pt, object obj)
        {
            var instance = obj as ILTypeInstance;
            if (instance != null && !pt.IsInstanceOfType(obj))
            {
                return instance.CLRInstance;
            }
            return obj;
        }
    }
}
