// Stand-in for NSpeex's SpeexEncoder (hands on to Debian's libspeex1).
using System;
using System.Runtime.InteropServices;

namespace NSpeex
{
    public unsafe class SpeexEncoder
    {
        // Far above any Speex mode's frame (ultra-wideband at top quality is about 110 bytes).
        const int MaxFrameBytes = 256;

        IntPtr state;
        SpeexBits* bits;
        byte* buffer;
        int capacity;
        int quality;
        int frameSize;

        public SpeexEncoder(BandMode mode)
        {
            state = NativeSpeex.speex_encoder_init(NativeSpeex.speex_lib_get_mode((int)mode));
            bits = NativeSpeex.NewBits();
            int size;
            NativeSpeex.speex_encoder_ctl(state, NativeSpeex.GET_FRAME_SIZE, &size);
            frameSize = size;
        }

        ~SpeexEncoder()
        {
            Marshal.FreeHGlobal((IntPtr)bits);
            Marshal.FreeHGlobal((IntPtr)buffer);
            NativeSpeex.speex_encoder_destroy(state);
        }

        public int Quality
        {
            get { return quality; }
            set
            {
                int q = value;
                NativeSpeex.speex_encoder_ctl(state, NativeSpeex.SET_QUALITY, &q);
                quality = value;
            }
        }

        public int FrameSize
        {
            get { return frameSize; }
        }

        // All frames go into one bit stream ended by a terminator; SpeexDecoder.Decode reads them back frame by frame.
        public int Encode(short[] inData, int inOffset, int inCount, byte[] outData, int outOffset, int outCount)
        {
            var frames = inCount / frameSize;
            var needed = frames * MaxFrameBytes + 16;
            if (capacity < needed)
            {
                Marshal.FreeHGlobal((IntPtr)buffer);
                buffer = (byte*)Marshal.AllocHGlobal(needed);
                capacity = needed;
            }
            NativeSpeex.speex_bits_init_buffer(bits, buffer, capacity);
            fixed (short* input = inData)
            {
                for (int i = 0; i < frames; i++)
                {
                    NativeSpeex.speex_encode_int(state, input + inOffset + i * frameSize, bits);
                }
            }
            NativeSpeex.speex_bits_insert_terminator(bits);
            var written = NativeSpeex.speex_bits_nbytes(bits);
            if (written > outCount)
            {
                throw new ArgumentException("Output buffer too small: " + written + " bytes needed, " + outCount + " given");
            }
            new Span<byte>(buffer, written).CopyTo(new Span<byte>(outData, outOffset, outCount));
            return written;
        }
    }
}
