// Stand-in for ILRuntime's DebugService: the module runs natively, so its stack trace is the CLR one.
using System;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public class DebugService
    {
        public string GetStackTrance(ILIntepreter intepreper)
        {
            return Environment.StackTrace;
        }
    }
}
