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
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        protected readonly AppDomain appdomain;
        protected readonly Type clrType;

        public CLRType(AppDomain appdomain, Type clrType)
        {
            this.appdomain = appdomain;
            this.clrType = clrType;
        }

        public virtual string FullName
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

        // paramCount -1: the first method of that name.
        public IMethod GetMethod(string name, int paramCount = -1)
        {
            foreach (var m in clrType.GetMethods(All))
            {
                if (m.Name == name && (paramCount < 0 || m.GetParameters().Length == paramCount))
                {
                    return new CLRMethod(appdomain, m);
                }
            }
            return null;
        }

        // Callers pass no generic arguments.
        public IMethod GetMethod(string name, List<IType> param, IType[] genericArguments)
        {
            foreach (var m in clrType.GetMethods(All))
            {
                // genericArguments is ignored, so a generic definition matches only by its open
                // parameter types. ILRuntime would make the generic method from those arguments.
                if (m.Name == name && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(param.Select(t => t.TypeForCLR)))
                {
                    return new CLRMethod(appdomain, m);
                }
            }
            return null;
        }
    }

    // Derives from CLRType only to share the lookups.
    public class ILType : CLRType
    {
        readonly TypeDefinition definition;
        readonly ILRuntimeType reflectionType;

        /// <summary>
        /// The inherited TypeForCLR gives the module's own class here. In ILRuntime, an interpreted
        /// type reports the adapted CLR base type or ILTypeInstance.
        /// </summary>
        public ILType(AppDomain appdomain, Type clrType, TypeDefinition definition) : base(appdomain, clrType)
        {
            this.definition = definition;
            reflectionType = new ILRuntimeType(clrType);
        }

        public override string FullName
        {
            get { return definition.FullName; }
        }

        public Type ReflectionType
        {
            get { return reflectionType; }
        }

        public FieldDefinition[] StaticFieldDefinitions
        {
            get { return definition.Fields.Where(f => f.IsStatic).ToArray(); }
        }

        public ILTypeInstance Instantiate(bool callDefaultConstructor)
        {
            var obj = callDefaultConstructor ? Activator.CreateInstance(clrType, true) : RuntimeHelpers.GetUninitializedObject(clrType);
            return new ILTypeInstance(this, obj);
        }
    }
}
