// Stand-in for NSpeex's SpeexDecoder (hands on to Debian's libspeex1).
using System;

namespace NSpeex
{
    public unsafe class SpeexDecoder
    {
        IntPtr state;
        int frameSize;

        public SpeexDecoder(BandMode mode, bool enhanced)
        {
            state = NativeSpeex.speex_decoder_init(NativeSpeex.speex_lib_get_mode((int)mode));
            int enh = enhanced ? 1 : 0;
            NativeSpeex.speex_decoder_ctl(state, NativeSpeex.SET_ENH, &enh);
            int size;
            NativeSpeex.speex_decoder_ctl(state, NativeSpeex.GET_FRAME_SIZE, &size);
            frameSize = size;
        }

        /// <summary>
        /// Frees the native decoder only when finalized; NSpeex's own SpeexDecoder is managed code
        /// and holds no native state.
        /// </summary>
        ~SpeexDecoder()
        {
            NativeSpeex.speex_decoder_destroy(state);
        }

        // Decodes until the stream ends or outData is full; lostFrame is never true here.
        public int Decode(byte[] inData, int inOffset, int inCount, short[] outData, int outOffset, bool lostFrame)
        {
            int count = 0;
            SpeexBits bits;
            fixed (short* output = outData)
            fixed (byte* input = inData)
            {
                NativeSpeex.speex_bits_set_bit_buffer(&bits, input + inOffset, inCount);
                while (outOffset + count + frameSize <= outData.Length
                    && NativeSpeex.speex_decode_int(state, &bits, output + outOffset + count) == 0)
                {
                    count += frameSize;
                }
            }
            return count;
        }
    }
}
