// Stand-in for NSpeex's SpeexDecoder (hands on to Debian's libspeex1).
using System;
using System.Runtime.InteropServices;

namespace NSpeex
{
    public unsafe class SpeexDecoder
    {
        IntPtr state;
        SpeexBits* bits;
        int frameSize;

        public SpeexDecoder(BandMode mode, bool enhanced)
        {
            state = NativeSpeex.speex_decoder_init(NativeSpeex.speex_lib_get_mode((int)mode));
            bits = NativeSpeex.NewBits();
            int enh = enhanced ? 1 : 0;
            NativeSpeex.speex_decoder_ctl(state, NativeSpeex.SET_ENH, &enh);
            int size;
            NativeSpeex.speex_decoder_ctl(state, NativeSpeex.GET_FRAME_SIZE, &size);
            frameSize = size;
        }

        ~SpeexDecoder()
        {
            Marshal.FreeHGlobal((IntPtr)bits);
            NativeSpeex.speex_decoder_destroy(state);
        }

        // Decodes frames until the bit stream ends or outData has no room for another frame; returns samples written.
        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            int count = 0;
            fixed (short* output = outData)
            {
                if (lostFrame)
                {
                    if (outOffset + frameSize <= outData.Length)
                    {
                        NativeSpeex.speex_decode_int(state, null, output + outOffset);
                        count = frameSize;
                    }
                    return count;
                }
                fixed (byte* input = inData)
                {
                    NativeSpeex.speex_bits_set_bit_buffer(bits, input + inOffset, inCount);
                    while (outOffset + count + frameSize <= outData.Length
                        && NativeSpeex.speex_decode_int(state, bits, output + outOffset + count) == 0)
                    {
                        count += frameSize;
                    }
                }
            }
            return count;
        }
    }
}
