/*
 * Hosts an ILRuntime interpreter that loads a game assembly from a resource and then hands control
 * to that assembly's static entry point. Start creates the shared static domain, loads the
 * assembly bytes and hashes them for GameModelVersion, then loads the assembly with or without a
 * symbol stream and calls StartGame. StartGame runs the registrations in Initialize, resolves the
 * command-handler type and invokes GameModel.GameMain.Start. For incoming messages, GetProtoObject
 * maps an opcode to a cached handler and decodes the payload into a ProtoMessage, and
 * InvokeScriptMethod later calls that handler. Unity and Debugger log calls from interpreted code
 * are redirected so the interpreter's stack trace is appended, and DeserializeObject fills
 * interpreted objects from JSON.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Stack;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Mdb;
using System.Json;
using System.Reflection;
using GameUtility;
using GameModel.Net;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

public partial class HotFixILRunTime : MonoBehaviour,IHotFixMain
{
    /// <summary>
    /// Static, so the nested MethodCache and the static redirection helpers can reach it. It is
    /// null until Start runs and has no assembly until LoadAssembly returns, so any lookup made
    /// before then fails.
    /// </summary>
    public static AppDomain appdomain;

    /// <summary>
    /// Stays empty until Start hashes the loaded assembly bytes, so GameModelVersion returns an
    /// empty string before that point.
    /// </summary>
    private string _gameModelVersion = string.Empty;

    /// <summary>
    /// Filled lazily by GetMethod. Only successful lookups are stored, so an opcode with no handler
    /// is searched for again on every call.
    /// </summary>
    private Dictionary<Int16, MethodCache> methods = new Dictionary<short, MethodCache>();
    /// <summary>
    /// Set in StartGame by an "as" cast, so it is null if the name does not resolve to an
    /// interpreted type. GetMethod dereferences it when it finds a matching opcode.
    /// </summary>
    private ILType commandType;

    public HotFixILRunTime()
    {

    }

    /// <summary>
    /// Called once from StartGame, after the assembly is loaded and before any interpreted code
    /// runs through GameMain.Start.
    /// </summary>
    void Initialize()
    {
        RegisterCrossBindingAdaptors();
        RegisterTypes();
        RegisterMethodDelegates();
        RegisterFunctionDelegates();
        RegisterDelegateConvertors();
        ExcuteAOTGenericMethod();
        RegisterCLRMethodRedirections();
    }

    /// <summary>
    /// Each call resolves one closed CLR generic or Unity type in the domain. The returned IType is
    /// discarded, so the calls exist only for their effect on the domain.
    /// </summary>
    void RegisterTypes()
    {
        appdomain.GetType(typeof(UnityEngine.ScreenOrientation));
        appdomain.GetType(typeof(System.Collections.Generic.Stack<UnityEngine.WWWForm>));
        appdomain.GetType(typeof(System.Collections.Generic.List<int>));
        appdomain.GetType(typeof(System.Collections.Generic.List<long>));
        appdomain.GetType(typeof(System.Collections.Generic.List<UnityEngine.Vector3>));
        appdomain.GetType(typeof(System.Collections.Generic.List<GameModel.IntVector2>));
        appdomain.GetType(typeof(System.Collections.Generic.List<DelayLoadGrid.GridItem>));
        appdomain.GetType(typeof(System.Collections.Generic.List<System.DateTime>));
        appdomain.GetType(typeof(System.Collections.Generic.List<ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, int>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, string>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, UnityEngine.Color>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, UnityEngine.Color32>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, float>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<long, int>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<long, UnityEngine.GameObject>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<long, ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<string, string>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<string, ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<ILRuntime.Runtime.Intepreter.ILTypeInstance, string>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<GameModel.IntVector2, ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<GridMap.IntVector3, ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<long, ILRuntime.Runtime.Intepreter.ILTypeInstance>>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<int, string>>));
        appdomain.GetType(typeof(System.Collections.Generic.Dictionary<GridMap.IntVector3, System.Collections.Generic.List<GameModel.IntVector2>>));
        appdomain.GetType(typeof(System.Collections.Generic.Queue<ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Collections.Generic.Stack<ILRuntime.Runtime.Intepreter.ILTypeInstance>));
        appdomain.GetType(typeof(System.Linq.IOrderedEnumerable<ILRuntime.Runtime.Intepreter.ILTypeInstance>));
    }

    /// <summary>
    /// Registers Action signatures, each type list being the parameter list, so that interpreted
    /// methods can be turned into CLR Action delegates of those shapes. Some of these signatures
    /// also act as the inner form that the convertors below cast to.
    /// </summary>
    void RegisterMethodDelegates()
    {
        appdomain.DelegateManager.RegisterMethodDelegate<System.Boolean>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Byte>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int16>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int32>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int64>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Single>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Double>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.String>();
        appdomain.DelegateManager.RegisterMethodDelegate<TMPro.TMP_FontAsset>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.TextAsset>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Texture>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Sprite>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AudioClip>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AnimationClip>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Shader>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AnimatorOverrideController>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.RuntimeAnimatorController>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Texture2D>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.String, System.Action, System.Action>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int32, System.String>();
        appdomain.DelegateManager.RegisterMethodDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int32, System.Int32>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int32, UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int64, UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Int64, System.Int32>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Single, System.Boolean>();
        appdomain.DelegateManager.RegisterMethodDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Collections.Generic.Dictionary<System.Int32, ILRuntime.Runtime.Intepreter.ILTypeInstance>>();
        appdomain.DelegateManager.RegisterMethodDelegate<GridMap.NodeBox>();
        appdomain.DelegateManager.RegisterMethodDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, InteractionWrap>();
        appdomain.DelegateManager.RegisterMethodDelegate<InteractionWrap, InteractionWrap.InteractionGroup>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AnimatorOverrideController>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.EventSystems.BaseEventData>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.RuntimeAnimatorController>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.IO.Stream>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.EventSystems.PointerEventData>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Collider>();
        appdomain.DelegateManager.RegisterMethodDelegate<ProtoBuf.ProtoReader, System.Int32>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Material>();
        appdomain.DelegateManager.RegisterMethodDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Boolean>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Vector3>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.String, System.Action, System.Action, System.String>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.IAsyncResult>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.String, System.Action, System.Action, System.String>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Transform>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Transform, System.Single>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject, System.Object, System.Object[]>();
        // A signature whose parameter is itself a delegate: the interpreted callback receives an
        // Action<string> created on the CLR side.
        appdomain.DelegateManager.RegisterMethodDelegate<System.Action<System.String>>();
        appdomain.DelegateManager.RegisterMethodDelegate<System.Action<System.String>, System.Int32>();
    }

    /// <summary>
    /// Registers Func signatures in which the last type argument is the return type. For example,
    /// &lt;Int64, Int64, Int32&gt; is Func&lt;long, long, int&gt;, which the Comparison&lt;long&gt;
    /// convertor casts to.
    /// </summary>
    void RegisterFunctionDelegates()
    {
        appdomain.DelegateManager.RegisterFunctionDelegate<UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterFunctionDelegate<UnityEngine.GameObject, UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterFunctionDelegate<InteractionWrap, InteractionWrap.InteractionGroup, System.Single>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ProtoBuf.ProtoReader, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.String>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Int64, System.Int64, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Int64, System.Int64, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<System.Int64, ILRuntime.Runtime.Intepreter.ILTypeInstance>, System.Int64>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Collections.Generic.KeyValuePair<System.Int64, ILRuntime.Runtime.Intepreter.ILTypeInstance>, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int32>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int64>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int64, System.Linq.IOrderedEnumerable<ILRuntime.Runtime.Intepreter.ILTypeInstance>>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Int32, System.Linq.IOrderedEnumerable<ILRuntime.Runtime.Intepreter.ILTypeInstance>>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Boolean>();
        appdomain.DelegateManager.RegisterFunctionDelegate<System.Text.RegularExpressions.Match, System.String>();
    }

    /// <summary>
    /// Cross-binding adaptors let interpreted classes derive from the adapted CLR types. The
    /// value-type binders attach handling for three Unity structs to the domain.
    /// </summary>
    void RegisterCrossBindingAdaptors()
    {
        appdomain.RegisterCrossBindingAdaptor(new MonoBehaviourAdapter());
        appdomain.RegisterCrossBindingAdaptor(new CoroutineAdapter());
        appdomain.RegisterValueTypeBinder(typeof(UnityEngine.Vector3), new Vector3Binder());
        appdomain.RegisterValueTypeBinder(typeof(UnityEngine.Quaternion), new QuaternionBinder());
        appdomain.RegisterValueTypeBinder(typeof(UnityEngine.Vector2), new Vector2Binder());
    }
    /// <summary>
    /// Replaces selected CLR methods with the handlers below, so that interpreted calls to them run
    /// those handlers instead of the CLR bodies.
    /// </summary>
    unsafe void RegisterCLRMethodRedirections()
    {
        // Overloads are matched by name and generic-definition flag. Calling
        // GetMethod("CreateInstance") by name alone would be ambiguous among Activator's overloads
        // and would throw.
        foreach (var i in typeof(System.Activator).GetMethods())
        {
            if (i.Name == "CreateInstance" && i.IsGenericMethodDefinition)
            {
                appdomain.RegisterCLRMethodRedirection(i, CreateInstance);
            }
        }
        // Only the overload that reflection selects for a single string argument is redirected.
        // Calls to other Debug overloads from interpreted code keep their CLR behaviour.
        appdomain.RegisterCLRMethodRedirection(typeof(UnityEngine.Debug).GetMethod("Log", new Type[] { typeof(string) }), DLog);
        appdomain.RegisterCLRMethodRedirection(typeof(UnityEngine.Debug).GetMethod("LogWarning", new Type[] { typeof(string) }), DLogWarning);
        appdomain.RegisterCLRMethodRedirection(typeof(UnityEngine.Debug).GetMethod("LogError", new Type[] { typeof(string) }), DLogError);

        // The Debugger overloads taking a lazy message factory and a level go to DHLog, DHWarning
        // and DHError.
        appdomain.RegisterCLRMethodRedirection(typeof(GameUtility.Debugger).GetMethod("Log", new Type[] { typeof(Func<string>), typeof(int) }), DHLog);
        appdomain.RegisterCLRMethodRedirection(typeof(GameUtility.Debugger).GetMethod("LogWarning", new Type[] { typeof(Func<string>), typeof(int) }), DHWarning);
        appdomain.RegisterCLRMethodRedirection(typeof(GameUtility.Debugger).GetMethod("LogError", new Type[] { typeof(Func<string>), typeof(int) }), DHError);
    }

    /// <summary>
    /// Each convertor receives an interpreted delegate in its registered Action or Func form and
    /// wraps it in the target delegate type. The cast inside each lambda needs a matching
    /// RegisterMethodDelegate or RegisterFunctionDelegate for the same signature; otherwise the
    /// cast throws InvalidCastException.
    /// </summary>
    void RegisterDelegateConvertors()
    {
        appdomain.DelegateManager.RegisterDelegateConvertor<AsyncCallback>((act) =>
        {
            // Pairs with the Action<IAsyncResult> registration, so interpreted callbacks can be
            // passed to APIs that expect an AsyncCallback.
            return new AsyncCallback((ar) =>
            {
                ((Action<IAsyncResult>)act)(ar);
            });
        });

        // UnityAction with no arguments wraps a plain Action, which needs no generic registration.
        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction>((action) =>
        {
            return new UnityEngine.Events.UnityAction(() =>
            {
                ((System.Action)action)();
            });
        });


        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<bool>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<bool>((b) =>
            {
                ((System.Action<bool>)action)(b);
            });
        });


        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<int>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<int>((b) =>
            {
                ((System.Action<int>)action)(b);
            });
        });

        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<long>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<long>((b) =>
            {
                ((System.Action<long>)action)(b);
            });
        });


        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<float>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<float>((b) =>
            {
                ((System.Action<float>)action)(b);
            });
        });


        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<string>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<string>((b) =>
            {
                ((System.Action<string>)action)(b);
            });
        });

        // Relies on the Action<BaseEventData> registration in RegisterMethodDelegates.
        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>((b) =>
            {
                ((System.Action<UnityEngine.EventSystems.BaseEventData>)action)(b);
            });
        });


        // Relies on Func<long, long, int>. For example, if an interpreted lambda returns
        // x.CompareTo(y), then x = 3 and y = 7 gives a negative number, and List<long>.Sort places
        // 3 first.
        appdomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<long>>((act) =>
        {
            return new System.Comparison<long>((x, y) =>
            {
                return ((Func<long, long, int>)act)(x, y);
            });
        });


        // Same pattern as the Comparison<long> convertor, for sorting lists of interpreted objects
        // through the Func<ILTypeInstance, ILTypeInstance, int> registration.
        appdomain.DelegateManager.RegisterDelegateConvertor<System.Comparison<ILTypeInstance>>((act) =>
        {
            return new System.Comparison<ILTypeInstance>((x, y) =>
            {
                return ((Func<ILTypeInstance, ILTypeInstance, int>)act)(x, y);
            });
        });

        // OnTouchEventHandle takes a GameObject, an object and an object array, so it pairs with
        // the three-parameter Action registered as <GameObject, Object, Object[]>.
        appdomain.DelegateManager.RegisterDelegateConvertor<OnTouchEventHandle>((act) =>
        {
            return new OnTouchEventHandle((_listener, _args, _params) =>
            {
                ((Action<UnityEngine.GameObject, object, object[]>)act)(_listener, _args, _params);
            });
        });
        // Relies on the Action<PointerEventData> registration.
        appdomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>>((act) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>((arg0) =>
            {
                ((Action<UnityEngine.EventSystems.PointerEventData>)act)(arg0);
            });
        });


        // The Func<ILTypeInstance, bool> this cast needs is registered in ExcuteAOTGenericMethod,
        // which Initialize runs after this method. The cast is only made when the wrapped
        // predicate is invoked, so that order is enough.
        appdomain.DelegateManager.RegisterDelegateConvertor<System.Predicate<ILTypeInstance>>((act) =>
        {
            return new System.Predicate<ILTypeInstance>((obj) =>
            {
                return ((Func<ILTypeInstance, bool>)act)(obj);
            });
        });


        // Relies on the Func<Match, string> registration, so interpreted code can pass a lambda to
        // Regex.Replace.
        appdomain.DelegateManager.RegisterDelegateConvertor<MatchEvaluator>((act) =>
        {
            return new MatchEvaluator((match) =>
            {
                return ((Func<Match, string>)act)(match);
            });
        });
    }
    /// <summary>
    /// More delegate registrations, run by Initialize after the convertors. Some repeat
    /// registrations made earlier, and the Func&lt;ILTypeInstance, bool&gt; here is the one the
    /// Predicate&lt;ILTypeInstance&gt; convertor uses.
    /// </summary>
    public unsafe void ExcuteAOTGenericMethod()
    {
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AnimatorOverrideController>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.RuntimeAnimatorController>();
        appdomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject>();
        appdomain.DelegateManager.RegisterMethodDelegate<GameModel.TapGestureEventData>();
        appdomain.DelegateManager.RegisterMethodDelegate<GameModel.DragGestureEventData>();
        appdomain.DelegateManager.RegisterFunctionDelegate<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Boolean>();
    }

    /// <summary>
    /// A Unity message written as async void: the domain is created first, and the rest runs after
    /// the awaited resource load completes.
    /// </summary>
    private async void Start()
    {
        appdomain = new ILRuntime.Runtime.Enviorment.AppDomain();
        var gameResource = await ResourceManager.Load<TextAsset>(ResourceConstant.gameResourceName, ResourceConstant.gameResourceName);
        // The stream is handed to LoadAssembly below, which reads the assembly from it.
        MemoryStream fs = new MemoryStream(gameResource.bytes);
        Debug.Log("LoadAssetAsyn gameResource Over");
        // The MD5 covers every byte of the assembly, so any change to the loaded bytes yields a
        // different GameModelVersion.
        _gameModelVersion = CryptoHelp.MD5(gameResource.bytes, 0, gameResource.bytes.Length);
        // Chooses whether a separate symbol resource is loaded with the assembly. Both branches
        // end by calling StartGame.
        if (GameApplication.Instance.UsePDB)
        {
            var gameSymble = await ResourceManager.Load<TextAsset>(ResourceConstant.gameSymbleName, ResourceConstant.gameSymbleName);
            MemoryStream p = new MemoryStream(gameSymble.bytes);
            // The symbol stream is read through MdbReaderProvider, which the using directives
            // import from Mono.Cecil.Mdb.
            appdomain.LoadAssembly(fs, p, new MdbReaderProvider());
            StartGame();
        }
        else
        {
            // No symbol stream is passed here; the reader provider is supplied all the same.
            appdomain.LoadAssembly(fs, null, new MdbReaderProvider());
            StartGame();
        }
    }

    /// <summary>
    /// Runs the registrations before any interpreted code, then stores the handler type that
    /// GetMethod needs, and only then enters the interpreted game.
    /// </summary>
    void StartGame()
    {
        Initialize();

        Debugger.Log(() => { return "LoadModule HotFixILRunTime.dll done."; }, DebugLevel.Error);
        commandType = appdomain.GetType("GameModel.CommandHandle") as ILType;
        // The entry must be a parameterless static method; see DoStaticMethod.
        DoStaticMethod("GameModel.GameMain", "Start");
    }

    /// <summary>
    /// The MD5 text computed in Start, or an empty string before the assembly has been loaded.
    /// </summary>
    public string GameModelVersion
    {
        get
        {
            return _gameModelVersion;
        }
    }

    /// <summary>
    /// On a cache miss, scans the constant static fields of Proto.GameModel.ClientMethod for a
    /// value equal to the opcode and treats that field's name as a method name on the
    /// command-handler type. For example, a constant named X with value 12 maps opcode 12 to the
    /// handler method X.
    /// </summary>
    MethodCache GetMethod(Int16 opcode)
    {
        if (!methods.ContainsKey(opcode))
        {
            var opcodeType = appdomain.GetType("Proto.GameModel.ClientMethod");
            var protoType = opcodeType as ILType;
            foreach (var field in protoType.StaticFieldDefinitions)
            {
                if (field.HasConstant)
                {
                    // Unboxing requires the constant to be stored as Int16; a constant of any
                    // other type throws InvalidCastException here.
                    var constant = (Int16)(field.Constant);
                    if (constant == opcode)
                    {
                        // If the field matches but no handler of that name exists, the scan goes
                        // on, so a later field with the same value can still supply the handler.
                        // The break stops at the first field that resolves.
                        var method = commandType.GetMethod(field.Name);
                        if (method != null)
                        {
                            methods[opcode] = new MethodCache(method) { methodName = field.Name };
                            break;
                        }
                    }
                }
            }
        }
        // This second check covers both a cache miss that found nothing and an opcode that has no
        // constant, so both log an error and return null.
        if (!methods.ContainsKey(opcode))
        {
            Debugger.LogError(() => { return "Can't find method of Opcode " + opcode; }, DebugLevel.Error);
            return null;
        }
        return methods[opcode];
    }

    /// <summary>
    /// Runs the handler cached for the message's opcode with the payload that GetProtoObject
    /// prepared. An unknown opcode is logged inside GetMethod and is then skipped with no
    /// exception.
    /// </summary>
    public void InvokeScriptMethod(ProtoMessage pm)
    {
        var mc = GetMethod(pm.Opcode);
        if (mc != null)
        {
            Debugger.Log(() => { return "Starting Invoking command: " + pm.Opcode; }, 6);
            mc.Invoke(pm);
            Debugger.Log(() => { return "End invoking command: " + pm.Opcode; }, 6);
        }
    }

    /// <summary>
    /// Decodes the payload before dispatch. A missing handler or a failed decode throws here,
    /// whereas InvokeScriptMethod only skips a missing handler. ParamObject is null for 0- and
    /// 3-parameter handlers.
    /// </summary>
    public ProtoMessage GetProtoObject(int id, short opcode, byte[] data, int startIndex, int length)
    {
        Debugger.Log(() => { return "Start GetProtoObject " + opcode + " " + DateTime.Now.TimeOfDay; }, 6);
        var mc = GetMethod(opcode);
        if (mc == null)
        {
            throw new System.Exception("GetProtoObject method not found " + opcode);
        }
        // The timing warning is written only when the whole buffer is over 1024 bytes, because it
        // checks data.Length rather than length. A 100-byte slice of a 4096-byte buffer is
        // therefore still timed.
        var st = DateTime.Now;
        var paramObject = mc.GetProtoObject(data, startIndex, length);
        if (data != null && data.Length > 1024)
        {
            Debugger.LogWarning(() => { return "GetProtoObject " + mc.methodName + " cost " + (DateTime.Now - st).TotalMilliseconds + " ms l:" + length; }, DebugLevel.Debug);
        }
        Debugger.Log(() => { return "End GetProtoObject " + opcode + " " + DateTime.Now.TimeOfDay; }, 6);

        // Time is taken after decoding, so it marks when the message was built, not when the bytes
        // arrived.
        ProtoMessage pm = new ProtoMessage() { Opcode = opcode, ID = id, Time = DateTime.Now, ParamObject = paramObject };
        // Only three-parameter handlers keep the raw buffer and range; one-parameter handlers get
        // the decoded ParamObject instead.
        if (mc.ParametersCount == 3)
        {
            pm.Data = data;
            pm.StartIndex = startIndex;
            pm.Length = length;
        }
        return pm;
    }

    /// <summary>
    /// GetMethod(method, 0) selects the overload with zero parameters. It is invoked with no
    /// instance, so the method must be static, and its result is returned unchanged.
    /// </summary>
    object DoStaticMethod(string type, string method)
    {
        IType t = appdomain.GetType(type);
        IMethod m = t.GetMethod(method, 0);
        var r = appdomain.Invoke(m, null);
        return r;
    }

    /// <summary>
    /// Wraps one static handler method. It supports handlers with 0, 1 or 3 parameters; for any
    /// other count no array is allocated, GetProtoObject returns null and Invoke does nothing.
    /// </summary>
    class MethodCache : IHotFixMethodCache
    {
        /// <summary>
        /// Reused on every call for one-parameter handlers. The three-parameter branch of Invoke
        /// builds a fresh local array instead.
        /// </summary>
        private object[] paramArray;
        private object[] readParamArray;
        private IMethod method;
        private IMethod readMethod;
        private IType parameterType;
        public string methodName;

        /// <summary>
        /// For a one-parameter handler, the parameter type is the message class. The constructor
        /// looks up ReadFrom(byte[], int, int) on that class to decode the payload.
        /// </summary>
        public MethodCache(IMethod _method)
        {
            this.method = _method;
            if (method.ParameterCount == 1)
            {
                paramArray = new object[1];
                readParamArray = new object[3];
                parameterType = method.Parameters[0];
                List<IType> readMethodparameterTypes = new List<IType>();
                readMethodparameterTypes.Add(appdomain.GetType(typeof(byte[]).FullName));
                readMethodparameterTypes.Add(appdomain.GetType(typeof(int).FullName));
                readMethodparameterTypes.Add(appdomain.GetType(typeof(int).FullName));
                // The direct lookup on the message class runs first; CheckReadMethod only does
                // work when this lookup returns null.
                readMethod = parameterType.GetMethod("ReadFrom", readMethodparameterTypes, null);
                CheckReadMethod(parameterType, "ReadFrom", readMethodparameterTypes);
            }
            else if (method.ParameterCount == 3)
            {
                paramArray = new object[3];
            }
        }

        public int ParametersCount { get { return method.ParameterCount; } }

        /// <summary>
        /// Starts at the given type and walks up the BaseType chain, stopping at the first type
        /// that declares the method or when the chain ends. If no type in the chain declares it,
        /// readMethod stays null.
        /// </summary>
        private void CheckReadMethod(IType type, string name, List<IType> readMethodparameterTypes)
        {
            while (type != null && readMethod == null)
            {
                readMethod = type.GetMethod(name, readMethodparameterTypes, null);
                type = type.BaseType;
            }
        }

        /// <summary>
        /// Creates a new instance of the message class by its full name and calls ReadFrom on it
        /// with the given buffer, start index and length, so ReadFrom fills that instance. For
        /// handlers without exactly one parameter, nothing is decoded and the result is null.
        /// </summary>
        public object GetProtoObject(byte[] data, int startIndex, int length)
        {
            object parameterObject = null;
            if (method.ParameterCount == 1)
            {
                try
                {
                    parameterObject = appdomain.Instantiate(parameterType.FullName);
                    readParamArray[0] = data;
                    readParamArray[1] = startIndex;
                    readParamArray[2] = length;
                    appdomain.Invoke(readMethod, parameterObject, readParamArray);
                    return parameterObject;
                }
                catch (Exception e)
                {
                    // A decode failure is logged and rethrown, so no message is built from a partly
                    // filled instance.
                    Debugger.LogWarning(() => { return "parameterType: " + parameterType.FullName + " data:" + data.Length + " si:" + startIndex + " l:" + length + "    exception: " + e; }, 0);
                    throw;
                }
            }
            return parameterObject;
        }

        /// <summary>
        /// Handlers are called with no instance, so they must be static. The three-parameter branch
        /// uses Data, StartIndex and Length, which GetProtoObject sets only for three-parameter
        /// handlers.
        /// </summary>
        public void Invoke(ProtoMessage pm)
        {
            if (method.ParameterCount == 0)
            {
                appdomain.Invoke(method, null);
            }
            else if (method.ParameterCount == 1)
            {
                paramArray[0] = pm.ParamObject;
                appdomain.Invoke(method, null, paramArray);
            }
            else if (method.ParameterCount == 3)
            {
                // This local shadows the paramArray field, so the field allocated in the
                // constructor for three-parameter handlers is not used here.
                object[] paramArray = new object[3];
                paramArray[0] = pm.Data;
                paramArray[1] = pm.StartIndex;
                paramArray[2] = pm.Length;
                appdomain.Invoke(method, null, paramArray);
            }
        }
    }

    /// <summary>
    /// Redirect body for a void method with one string argument. esp points just past the
    /// arguments, so esp − 1 is that argument. Returning the same slot leaves the stack as if the
    /// argument was consumed and nothing was pushed.
    /// </summary>
    public unsafe static StackObject* DLog(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        AppDomain __domain = __intp.AppDomain;
        StackObject* ptr_of_this_method;
        StackObject* __ret = ILIntepreter.Minus(__esp, 1);

        ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
        var message = StackObject.ToObject(ptr_of_this_method, __domain, __mStack);
        // The argument slot is freed only after its object has been copied out of the managed
        // stack.
        __intp.Free(ptr_of_this_method);
        // The interpreter's stack trace is read at the point of the call and appended to the
        // message.
        var stackTrace = __domain.DebugService.GetStackTrance(__intp);
        Debugger.Log(() => { return message + "\n" + stackTrace; }, 0);
        return __ret;
    }

    /// <summary>
    /// Same stack handling as DLog, but the message goes to Debugger.LogWarning.
    /// </summary>
    public unsafe static StackObject* DLogWarning(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        AppDomain __domain = __intp.AppDomain;
        StackObject* ptr_of_this_method;
        StackObject* __ret = ILIntepreter.Minus(__esp, 1);

        ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
        var message = StackObject.ToObject(ptr_of_this_method, __domain, __mStack);
        __intp.Free(ptr_of_this_method);
        var stackTrace = __domain.DebugService.GetStackTrance(__intp);
        Debugger.LogWarning(() => { return message + "\n" + stackTrace; }, 0);
        return __ret;
    }

    /// <summary>
    /// Same stack handling as DLog, but the message goes to Debugger.LogError.
    /// </summary>
    public unsafe static StackObject* DLogError(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
    {
        AppDomain __domain = __intp.AppDomain;
        StackObject* ptr_of_this_method;
        StackObject* __ret = ILIntepreter.Minus(__esp, 1);

        ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
        var message = StackObject.ToObject(ptr_of_this_method, __domain, __mStack);
        __intp.Free(ptr_of_this_method);
        var stackTrace = __domain.DebugService.GetStackTrance(__intp);
        Debugger.LogError(() => { return message + "\n" + stackTrace; }, 0);
        return __ret;
    }

    /// <summary>
    /// The stack trace is read when the returned function runs, not when it is wrapped. So it shows
    /// the interpreter's state at the moment the message is built.
    /// </summary>
    static Func<string> WrapStackTrace(Func<string> f, AppDomain __domain, ILIntepreter __intp)
    {
        return () =>
        {
            return f() + "\n" + __domain.DebugService.GetStackTrance(__intp);
        };
    }
    /// <summary>
    /// Redirect for Activator.CreateInstance&lt;T&gt;(). It takes no arguments, so nothing is
    /// popped and the new object is pushed at esp. An interpreted T is built through
    /// ILType.Instantiate(true); a CLR T goes through Activator on its CLR type.
    /// </summary>
    public static unsafe StackObject* CreateInstance(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj)
    {
        var genericArgument = method.GenericArguments;

        if (genericArgument != null && genericArgument.Length == 1)
        {
            IType type = genericArgument[0];
            if (type is ILType)
            {
                return ILIntepreter.PushObject(esp, mStack, ((ILType)type).Instantiate(true));
            }
            else
            {
                return ILIntepreter.PushObject(esp, mStack, Activator.CreateInstance(type.TypeForCLR));
            }
        }

        // Reached when the redirected call does not carry exactly one generic argument.
        throw new EntryPointNotFoundException();
    }

    /// <summary>
    /// Creates an interpreted object by its full type name. Any exception during creation results
    /// in null rather than being passed to the caller.
    /// </summary>
    public object CreateInstance(string fullName)
    {
        try
        {
            return appdomain.Instantiate(fullName);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// o must be an ILTypeInstance, otherwise the cast throws. Each JSON key is matched to a public
    /// or non-public instance field of the same name, and keys with no such field are ignored. A
    /// failed conversion or assignment is logged for that key, and the loop goes on to the next
    /// one.
    /// </summary>
    public void DeserializeObject(JsonObject jo, object o)
    {
        var type = ((ILTypeInstance)o).Type.ReflectionType;

        foreach (var kv in jo)
        {
            var field = type.GetField(kv.Key, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (field != null)
            {
                // Each member is read as a JsonPrimitive, so a JSON null, object or array gives null.
                object val = (kv.Value as JsonPrimitive)?.Value;

                try
                {
                    if (val != null)
                    {
                        // Enum, bool, int and string fields take the primitive's value unchanged,
                        // with no conversion.
                        if (field.FieldType.IsEnum || field.FieldType == typeof(bool) || field.FieldType == typeof(int) || field.FieldType == typeof(string))
                        {
                        }
                        else if (field.FieldType == typeof(double))
                        {
                            val = Convert.ToDouble(val);
                        }
                        else if (field.FieldType == typeof(float))
                        {
                            // For example, a numeric primitive of 2.5 is converted by
                            // Convert.ToSingle to 2.5f before it is assigned.
                            val = Convert.ToSingle(val);
                        }
                        else
                        {
                            // Any other field type goes through Convert.ChangeType, which throws
                            // for types it cannot convert to. The catch then logs the key and
                            // value.
                            val = Convert.ChangeType(val, field.FieldType);
                        }
                    }
                    // Runs even when val is null, so a JSON null or non-primitive value is
                    // assigned to the field as null.
                    field.SetValue(o, val);
                }
                catch (Exception e)
                {
                    Debugger.LogWarning(() => { return kv.Key + " " + val + " " + e.Message; });
                }
            }
        }
    }

}
