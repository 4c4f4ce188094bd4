/*
 * Holds one received message: its id, opcode, time, a parsed object and a byte range into Data.
 */
using System;

namespace GameModel.Net
{
    public class ProtoMessage
    {
        public short Opcode;
        public int ID;
        public DateTime Time;
        public object ParamObject;
        public byte[] Data;
        public int StartIndex;
        public int Length;
    }
}
