using GameModel.Net;
using System.Json;
    public interface IHotFixMain
    {
        void InvokeScriptMethod(ProtoMessage pm);
        /// <summary>
        /// 获取游戏当前的Model版本标记
        /// </summary>
        string GameModelVersion { get;}
        /// <summary>
        /// 反射加载实例
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        object CreateInstance(string fullName);
        /// <summary>
        /// 反序列化JSon数据变对象
        /// </summary>
        /// <param name="jo"></param>
        /// <param name="o"></param>
        void DeserializeObject(JsonObject jo, object o);

        /// <summary>
        /// The message body is the slice of data starting at startIndex, spanning length bytes.
        /// </summary>
        ProtoMessage GetProtoObject(int id,short opcode, byte[] data,int startIndex,int length);
    }
