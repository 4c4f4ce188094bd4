// Stand-in for ILRuntime's ILRuntime.Runtime.Enviorment.AppDomain: not an interpreter; the module's IL runs natively (Assembly.Load), Mono.Cecil reads its definitions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ILRuntime.Runtime.Enviorment
{
    public unsafe delegate StackObject* CLRRedirectionDelegate(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj);

    public class AppDomain
    {
        readonly Dictionary<string, ILType> ilTypes = new Dictionary<string, ILType>();
        readonly Dictionary<Type, IType> types = new Dictionary<Type, IType>();
        readonly Dictionary<Type, CrossBindingAdaptor> crossAdaptors = new Dictionary<Type, CrossBindingAdaptor>();
        readonly Dictionary<Type, ValueTypeBinder> valueTypeBinders = new Dictionary<Type, ValueTypeBinder>();
        readonly Dictionary<MethodBase, CLRRedirectionDelegate> redirectMap = new Dictionary<MethodBase, CLRRedirectionDelegate>();
        readonly DelegateManager delegateManager = new DelegateManager();
        readonly DebugService debugService = new DebugService();

        public DelegateManager DelegateManager
        {
            get { return delegateManager; }
        }

        public DebugService DebugService
        {
            get { return debugService; }
        }

        // Symbols are not read: stack traces are the CLR's (DebugService).
        public void LoadAssembly(Stream stream, Stream symbol, ISymbolReaderProvider symbolReader)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            var bytes = ms.ToArray();
            var assembly = Assembly.Load(bytes);
            var module = ModuleDefinition.ReadModule(new MemoryStream(bytes), new ReaderParameters(ReadingMode.Immediate));
            lock (types)
            {
                foreach (var definition in module.GetTypes())
                {
                    var clrType = assembly.GetType(definition.FullName.Replace('/', '+'));
                    if (clrType == null)
                    {
                        continue;
                    }
                    var type = new ILType(this, clrType, definition);
                    ilTypes[definition.FullName] = type;
                    ilTypes[clrType.FullName] = type;
                    types[clrType] = type;
                }
            }
        }

        public IType GetType(string fullName)
        {
            lock (types)
            {
                ILType type;
                if (ilTypes.TryGetValue(fullName, out type))
                {
                    return type;
                }
            }
            var clrType = Type.GetType(fullName);
            return clrType == null ? null : GetType(clrType);
        }

        public IType GetType(Type t)
        {
            lock (types)
            {
                IType type;
                if (!types.TryGetValue(t, out type))
                {
                    type = new CLRType(this, t);
                    types[t] = type;
                }
                return type;
            }
        }

        public ILTypeInstance Instantiate(string type)
        {
            var t = GetType(type) as ILType;
            return t == null ? null : t.Instantiate(true);
        }

        public object Invoke(IMethod m, object instance, params object[] p)
        {
            // The cast means every method passed in must come from this stub's lookups.
            // ILRuntime's Invoke also accepts interpreted methods and runs them in its
            // interpreter.
            var method = ((CLRMethod)m).MethodInfo;
            var parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = parameters[i].ParameterType.CheckCLRTypes(p[i]);
            }
            try
            {
                return method.Invoke(method.DeclaringType.CheckCLRTypes(instance), args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            if (crossAdaptors.ContainsKey(adaptor.BaseCLRType))
            {
                throw new Exception("Crossbinding Adapter for " + adaptor.BaseCLRType.FullName + " is already added.");
            }
            crossAdaptors[adaptor.BaseCLRType] = adaptor;
        }

        public void RegisterValueTypeBinder(Type t, ValueTypeBinder binder)
        {
            valueTypeBinders[t] = binder;
        }

        public void RegisterCLRMethodRedirection(MethodBase mi, CLRRedirectionDelegate func)
        {
            if (mi != null)
            {
                // Nothing ever reads redirectMap, so module code that calls mi reaches mi itself.
                // In ILRuntime, interpreted calls to mi go to func instead.
                redirectMap[mi] = func;
            }
        }
    }
}
