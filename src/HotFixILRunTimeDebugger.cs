using System;
using System.Collections.Generic;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using GameUtility;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public partial class HotFixILRunTime
{
    /// <summary>
    /// Redirections for Debugger.Log/LogWarning/LogError(Func&lt;string&gt;, int) inside scripts. The call
    /// has two arguments and no return value, so the new stack top is the first argument's slot
    /// (esp - 2). The message keeps its lazy form and gets the interpreted stack trace appended.
    /// </summary>
    public unsafe static StackObject* DHLog(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        return RedirectDebugger(__intp, __esp, __mStack, Debugger.Log);
    }

    public unsafe static StackObject* DHWarning(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        return RedirectDebugger(__intp, __esp, __mStack, Debugger.LogWarning);
    }

    public unsafe static StackObject* DHError(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        return RedirectDebugger(__intp, __esp, __mStack, Debugger.LogError);
    }

    unsafe static StackObject* RedirectDebugger(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, Action<Func<string>, int> log)
    {
        AppDomain __domain = __intp.AppDomain;
        StackObject* __ret = ILIntepreter.Minus(__esp, 2);

        StackObject* ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
        int level = ptr_of_this_method->Value;
        ptr_of_this_method = ILIntepreter.Minus(__esp, 2);
        var message = (Func<string>)StackObject.ToObject(ptr_of_this_method, __domain, __mStack);
        __intp.Free(ptr_of_this_method);
        log(WrapStackTrace(message, __domain, __intp), level);
        return __ret;
    }
}
