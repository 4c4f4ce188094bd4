/*
 * Loads the game logic assembly from an encrypted asset at startup, records an MD5 of its bytes as
 * the model version, then uses reflection to find the command type and opcode enum and call the
 * assembly's static GameMain.Start. Incoming network messages take two steps that share one
 * per-opcode cache. GetProtoObject maps an opcode through the enum name to a same-named command
 * method and decodes the payload, and InvokeScriptMethod later runs that method with the decoded
 * message. StartGame must have set commandType and opcodeType before any opcode lookup.
 * DeserializeObject separately copies JSON primitives onto an object's fields by name.
 */
using Debug = GameUtility.Debugger;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using System.Json;

public class HotFixReflector : MonoBehaviour,IHotFixMain
{
    private object commandInstance;

    private System.Type commandType;

    /// <summary>
    /// Enum whose member names match the command method names; GetMethod turns an opcode into a
    /// method name through it.
    /// </summary>
    private System.Type opcodeType;

    public Assembly assembly;

    /// <summary>
    /// Stays empty until LoadGameModelSuccess hashes the assembly bytes.
    /// </summary>
    private string _gameModelVersion = string.Empty;

    public string GameModelVersion
    {
        get
        {
            return _gameModelVersion;
        }
    }

    private object[] paramArray = new object[1];

    /// <summary>
    /// Filled lazily by GetMethod, so each opcode's reflection lookup is done once. Lookups that
    /// fail are not stored, so they are repeated and logged again for every later message with that
    /// opcode.
    /// </summary>
    private Dictionary<short, MethodCache> methods = new Dictionary<short, MethodCache>();

    /// <summary>
    /// Wraps one static command method in one of three shapes: no parameters, one parameter decoded
    /// by its own ReadFrom(byte[], int, int), or three parameters that get the raw buffer, start
    /// index and length.
    /// </summary>
    class MethodCache : IHotFixMethodCache
    {
        private object[] readParamList;
        private object[] paramList;
        MethodInfo method;
        MethodInfo readMethod;
        ParameterInfo[] ParameterInfos;
        /// <summary>
        /// Chooses the branch in both Invoke and GetProtoObject; any other count logs an error
        /// here, and those methods then do nothing.
        /// </summary>
        public int ParametersCount = 0;

        public MethodCache(MethodInfo _method)
        {
            method = _method;
            ParameterInfos = method.GetParameters();
            if (ParameterInfos == null) ParametersCount = 0;
            else ParametersCount = ParameterInfos.Length;
            // A single-parameter method needs a public ReadFrom(byte[], int, int) on its parameter
            // type; if none exists, an error is logged and readMethod stays null.
            if (ParametersCount == 1)
            {
                // These argument arrays are allocated once and reused by every call on this cache.
                paramList = new object[1];
                readParamList = new object[3];
                MethodInfo foundReadMethod = ParameterInfos[0].ParameterType.GetMethod("ReadFrom", new System.Type[] { typeof(byte[]),typeof(int),typeof(int)});
                if (foundReadMethod != null)
                    this.readMethod = foundReadMethod;
                else
                    Debug.LogError(()=> { return "Command" + method + " 参数" + ParameterInfos[0].ParameterType.FullName + "没有ReadFrom函数,无法执行"; });
            }
            else if(ParametersCount == 3)
            {
                paramList = new object[ParametersCount];
            }
            else if(ParametersCount >= 1)
                Debug.LogError(() => { return "Command" + method + " 参数个数错误,无法执行"; });

             
        }

        public int Opcode { get;set; }

        /// <summary>
        /// The method is invoked with a null target, so it must be static. OnReceiveMessage then
        /// gets the method name and the argument array, or null when there are no arguments.
        /// </summary>
        public void Invoke(GameModel.Net.ProtoMessage pm)
        {
            try
            {
                if (ParametersCount == 0)
                {
                    method.Invoke(null, null);
                    if (GameApplication.Instance.OnReceiveMessage != null)
                        GameApplication.Instance.OnReceiveMessage(method.Name, null);
                }
                else if(ParametersCount == 1)
                {
                    // ParamObject is the object that GetProtoObject decoded earlier for this
                    // opcode.
                    paramList[0] = pm.ParamObject;
                    
                    method.Invoke(null, paramList);
                    if (GameApplication.Instance.OnReceiveMessage != null)
                        GameApplication.Instance.OnReceiveMessage(method.Name, paramList);
                }
                else if(ParametersCount == 3)
                {
                    paramList[0] = pm.Data;
                    paramList[1] = pm.StartIndex;
                    paramList[2] = pm.Length;
                    method.Invoke(null, paramList);
                    if (GameApplication.Instance.OnReceiveMessage != null)
                        GameApplication.Instance.OnReceiveMessage(method.Name, paramList);
                }

            }
            catch (System.Exception e)
            {
                // MethodInfo.Invoke wraps exceptions thrown by the target in an outer exception,
                // so the inner one carries the real message and stack.
                if (e.InnerException != null)
                    Debug.LogError(() => { return "Invoke " + method.Name + " error " + e.InnerException.Message + " " + e.InnerException.StackTrace; });
                else
                    Debug.LogError(() => { return "Invoke " + method.Name + " error " + e.Message + " " + e.StackTrace; });
            }
            
        }

        /// <summary>
        /// Only single-parameter methods decode anything; for any other count this returns null.
        /// The parameter type needs a parameterless constructor. For example, data of 100 bytes
        /// with startIndex 4 and length 20 becomes ReadFrom(data, 4, 20) on a new instance.
        /// </summary>
        public object GetProtoObject(byte[] data, int startIndex, int length)
        {
            object param = null;

            if (ParametersCount == 1)
            {
                try
                {
                    param = System.Activator.CreateInstance(ParameterInfos[0].ParameterType);
                    readParamList[0] = data;
                    readParamList[1] = startIndex;
                    readParamList[2] = length;
                    readMethod.Invoke(param, readParamList);
                    // Replaces the buffer in the reused argument array so it no longer refers to
                    // this message's bytes.
                    readParamList[0] = string.Empty;
                    return param;
                }
                catch (System.Exception e)
                {
                    if (e.InnerException != null)
                        Debug.LogWarning(() => { return Opcode + " parameterType: " + ParameterInfos[0].ParameterType.FullName + " data:" + data.Length + " si:" + startIndex + " l:" + length + "    exception: " + e.InnerException.Message + e.InnerException.StackTrace; });
                    else
                        Debug.LogWarning(() => { return Opcode + " parameterType: " + ParameterInfos[0].ParameterType.FullName + " data:" + data.Length + " si:" + startIndex + " l:" + length + "    exception: " + e.Message + e.StackTrace; });

                    // After logging, the error propagates to the caller of the outer
                    // GetProtoObject.
                    throw e;
                }
                
            }
            return param;
        }
    }

    /// <summary>
    /// On a cache miss, Enum.GetName returns null when no enum member has this value, and
    /// commandType.GetMethod looks up a public method of that name. The id is used only in the log
    /// message.
    /// </summary>
    private MethodCache GetMethod(short opcode,long id)
    {
        if (methods.ContainsKey(opcode))
        {
            return methods[opcode];
        }
        else
        {
            string method = System.Enum.GetName(opcodeType, opcode);
            if(string.IsNullOrEmpty(method))
            {
                Debug.LogError(()=> { return "opcode not method  id:" + id + " opcode:" + opcode + "=>" + UnityEngine.StackTraceUtility.ExtractStackTrace(); });
                return null;
            }
            
            MethodInfo methodInfo = commandType.GetMethod(method);
            if (methodInfo != null)
            {
                var methodCache = new MethodCache(methodInfo);
                methodCache.Opcode = opcode;
                methods[opcode] = methodCache;
                return methodCache;
            }
            else
                Debug.LogError(()=> { return "Command " + method + " not found"; });
        }
        return null;
    }

    public void InvokeScriptMethod(GameModel.Net.ProtoMessage pm)
    {
        // 利用反射调用Command中的函数
        var methodCache = GetMethod(pm.Opcode,pm.ID);
        // Unknown opcodes were already logged in GetMethod and are dropped here without further
        // action.
        if(methodCache != null)
        {
            methodCache.Invoke(pm);
        }
    }

    /// <summary>
    /// Unlike InvokeScriptMethod, this throws when the opcode has no method. The message is stamped
    /// with local time.
    /// </summary>
    public GameModel.Net.ProtoMessage GetProtoObject(int id,short opcode, byte[] data, int startIndex,int length)
    {
        var methodCache = GetMethod(opcode, id);
        if (methodCache == null)
        {
            throw new System.Exception("GetProtoObject GetMethod return null " + opcode);
        }
        object o = methodCache.GetProtoObject(data,startIndex,length);
        GameModel.Net.ProtoMessage pm = new GameModel.Net.ProtoMessage()
        {
            Opcode = opcode,
            ID = id,
            Time = System.DateTime.Now,
            ParamObject = o
        };
        // Three-parameter methods decode nothing, so ParamObject is null and the message keeps a
        // reference to the caller's array rather than a copy. Invoke later reads whatever that
        // array holds at that time.
        if(methodCache.ParametersCount == 3)
        {
            pm.Data = data;
            pm.StartIndex = startIndex;
            pm.Length = length;
        }
        return pm;
    }

    /// <summary>
    /// Returns null both when the assembly has no type of that name and when construction throws.
    /// </summary>
    public object CreateInstance(string fullName)
    {
        try
        {
            return assembly.CreateInstance(fullName);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// For each JSON key, sets the public or non-public instance field of that name on the object's
    /// runtime type. Keys with no matching field are ignored. A field whose conversion or
    /// assignment fails is logged and left unchanged.
    /// </summary>
    public void DeserializeObject(System.Json.JsonObject jo, object o)
    {
        System.Type type = o.GetType();
        using (var enumerator = jo.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var c = enumerator.Current;
                FieldInfo info = type.GetField(c.Key, System.Reflection.BindingFlags.Default | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (info != null)
                {
                    // Every value is treated as a JSON primitive. A JSON null, nested object or
                    // array gives a null value.
                    object value = (c.Value as System.Json.JsonPrimitive)?.Value;
                    try
                    {
                        // Enum and bool fields get the primitive's value without conversion, and
                        // null is assigned as is.
                        if (value != null && !info.FieldType.IsEnum && info.FieldType != typeof(bool))
                        {
                            if (info.FieldType == typeof(System.DateTime))
                            {
                                // DateTime fields are read as a whole-number timestamp and
                                // converted by the ConvertFromTimestamp extension.
                                value = ((long)System.Convert.ChangeType(value, typeof(long))).ConvertFromTimestamp();
                            }
                            else
                                value = System.Convert.ChangeType(value, info.FieldType);
                        }
                        info.SetValue(o, value);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning(()=> { return jo.ToString() + "\n" + c.Key + " " + value.GetType().Name + e.Message + e.StackTrace; });
                    }
                }
            }
        }
    }

    private async void LoadGameModelSuccess(TextAsset dllAsset)
    {
        // The version is hashed from the raw bytes before the assembly is loaded.
        _gameModelVersion = CryptoHelp.MD5(dllAsset.bytes, 0, dllAsset.bytes.Length);
        if (GameApplication.Instance.UsePDB)
        {
            // With UsePDB, the encrypted symbol asset is loaded as well and passed with the
            // assembly bytes, so exceptions from the loaded code can carry debug information.
            TextAsset pdbAsset = await ResourceManager.Load<TextAsset>(ResourceConstant.gameSymbleName, ResourceConstant.gameSymbleName, UnloadLevel.Never, isEncrypted: true);
            assembly = Assembly.Load(dllAsset.bytes, pdbAsset.bytes);
            StartGame();
        }
        else
        {
            assembly = System.AppDomain.CurrentDomain.Load(dllAsset.bytes);
            StartGame();
        }

    }

    /// <summary>
    /// Needs assembly to be set. A missing type yields null and a later NullReferenceException,
    /// which falls into the catch like any exception thrown by GameMain.Start.
    /// </summary>
    void StartGame()
    {
        try
        {
            commandType = assembly.GetType("GameModel.CommandHandle");
            commandInstance = System.Activator.CreateInstance(commandType);
            opcodeType = assembly.GetType("Proto.GameModel.ClientMethod");
            System.Type gameMainType = assembly.GetType("GameModel.GameMain");
            MethodInfo sMethodInfo = gameMainType.GetMethod("Start");//反射Start方法
            sMethodInfo.Invoke(null, null);
        }
        catch(System.Exception e)
        {
            string errorStr = string.Empty;
            if (e.InnerException != null)
            {
                errorStr = e.InnerException.Message + e.InnerException.StackTrace;
            }
            else
            {
                errorStr = e.Message + e.StackTrace;
            }

            // Any startup failure shows a quit dialog with the error text and also writes it to
            // the error log.
            GameApplication.Instance.ShowQuit(errorStr, null, null, "取消");
            LoggerProvider.Error.Write(errorStr);
        }
    }

    async void Start()
    {
        // Bundle and asset share one name. The asset is encrypted and loaded with
        // UnloadLevel.Never.
        TextAsset dllAsset = await ResourceManager.Load<TextAsset>(ResourceConstant.gameResourceName, ResourceConstant.gameResourceName, UnloadLevel.Never, true);
        LoadGameModelSuccess(dllAsset);
        
    }
}
