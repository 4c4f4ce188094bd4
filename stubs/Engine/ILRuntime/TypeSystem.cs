// Stand-in for ILRuntime's IType, ILType and CLRType: reflection over the natively loaded module, Cecil definitions for its types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ILRuntime.CLR.Method;
using ILRuntime.Reflection;
using ILRuntime.Runtime.Intepreter;
using Mono.Cecil;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        string FullName { get; }

        Type TypeForCLR { get; }

        IType BaseType { get; }

        IMethod GetMethod(string name, int paramCount);

        IMethod GetMethod(string name, List<IType> param, IType[] genericArguments);
    }

    public class CLRType : IType
    {
        readonly AppDomain appdomain;
        readonly Type clrType;

        public CLRType(AppDomain appdomain, Type clrType)
        {
            this.appdomain = appdomain;
            this.clrType = clrType;
        }

        public string FullName
        {
            get { return clrType.FullName; }
        }

        public Type TypeForCLR
        {
            get { return clrType; }
        }

        public IType BaseType
        {
            get { return clrType.BaseType == null ? null : appdomain.GetType(clrType.BaseType); }
        }

        public IMethod GetMethod(string name, int paramCount)
        {
            return MethodLookup.Find(appdomain, clrType, name, paramCount);
        }

        public IMethod GetMethod(string name, List<IType> param, IType[] genericArguments)
        {
            return MethodLookup.Find(appdomain, clrType, name, param, genericArguments);
        }
    }

    public class ILType : IType
    {
        readonly AppDomain appdomain;
        readonly Type clrType;
        readonly TypeDefinition definition;
        readonly ILRuntimeType reflectionType;
        FieldDefinition[] staticFields;

        public ILType(AppDomain appdomain, Type clrType, TypeDefinition definition)
        {
            this.appdomain = appdomain;
            this.clrType = clrType;
            this.definition = definition;
            reflectionType = new ILRuntimeType(clrType);
        }

        public string FullName
        {
            get { return definition.FullName; }
        }

        public Type TypeForCLR
        {
            get { return clrType; }
        }

        public Type ReflectionType
        {
            get { return reflectionType; }
        }

        public IType BaseType
        {
            get { return clrType.BaseType == null ? null : appdomain.GetType(clrType.BaseType); }
        }

        public FieldDefinition[] StaticFieldDefinitions
        {
            get
            {
                if (staticFields == null)
                {
                    staticFields = definition.Fields.Where(f => f.IsStatic).ToArray();
                }
                return staticFields;
            }
        }

        // A paramCount of -1 takes the first method with the name, whatever its parameters.
        public IMethod GetMethod(string name, int paramCount = -1)
        {
            return MethodLookup.Find(appdomain, clrType, name, paramCount);
        }

        public IMethod GetMethod(string name, List<IType> param, IType[] genericArguments)
        {
            return MethodLookup.Find(appdomain, clrType, name, param, genericArguments);
        }

        public ILTypeInstance Instantiate(bool callDefaultConstructor)
        {
            var obj = callDefaultConstructor ? Activator.CreateInstance(clrType, true) : RuntimeHelpers.GetUninitializedObject(clrType);
            return new ILTypeInstance(this, obj);
        }
    }

    static class MethodLookup
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static IMethod Find(AppDomain appdomain, Type type, string name, int paramCount)
        {
            foreach (var m in type.GetMethods(All))
            {
                if (m.Name == name && (paramCount < 0 || m.GetParameters().Length == paramCount))
                {
                    return new CLRMethod(appdomain, m);
                }
            }
            return null;
        }

        public static IMethod Find(AppDomain appdomain, Type type, string name, List<IType> param, IType[] genericArguments)
        {
            var count = param == null ? 0 : param.Count;
            foreach (var m in type.GetMethods(All))
            {
                if (m.Name != name || m.GetParameters().Length != count)
                {
                    continue;
                }
                var method = m;
                if (genericArguments != null)
                {
                    if (!m.IsGenericMethodDefinition || m.GetGenericArguments().Length != genericArguments.Length)
                    {
                        continue;
                    }
                    method = m.MakeGenericMethod(genericArguments.Select(t => t.TypeForCLR).ToArray());
                }
                var parameters = method.GetParameters();
                var match = true;
                for (int i = 0; i < count && match; i++)
                {
                    match = parameters[i].ParameterType == param[i].TypeForCLR;
                }
                if (match)
                {
                    return new CLRMethod(appdomain, method);
                }
            }
            return null;
        }
    }
}
