/*
 * Contract for an object whose Invoke method handles a ProtoMessage.
 */
using GameModel.Net;

    public interface IHotFixMethodCache
    {
        void Invoke(ProtoMessage pm);
    }
