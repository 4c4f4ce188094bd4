// Stand-in for NSpeex's SpeexEncoder (hands on to Debian's libspeex1).
using System;

namespace NSpeex
{
    public unsafe class SpeexEncoder
    {
        // Above any mode's frame (ultra-wideband, top quality: ~110 bytes).
        const int MaxFrameBytes = 256;

        IntPtr state;
        int frameSize;

        public SpeexEncoder(BandMode mode)
        {
            state = NativeSpeex.speex_encoder_init(NativeSpeex.speex_lib_get_mode((int)mode));
            int size;
            NativeSpeex.speex_encoder_ctl(state, NativeSpeex.GET_FRAME_SIZE, &size);
            frameSize = size;
        }

        /// <summary>
        /// Frees the native encoder only when finalized; NSpeex's own SpeexEncoder is managed code
        /// with no native state.
        /// </summary>
        ~SpeexEncoder()
        {
            NativeSpeex.speex_encoder_destroy(state);
        }

        public int Quality
        {
            set { NativeSpeex.speex_encoder_ctl(state, NativeSpeex.SET_QUALITY, &value); }
        }

        public int FrameSize
        {
            get { return frameSize; }
        }

        // All frames go into one terminated bit stream, as SpeexDecoder.Decode reads it.
        public int Encode(short[] inData, int inOffset, int inCount, byte[] outData, int outOffset, int outCount)
        {
            var frames = inCount / frameSize;
            var temp = new byte[frames * MaxFrameBytes + 16];
            SpeexBits bits;
            fixed (byte* output = temp)
            fixed (short* input = inData)
            {
                NativeSpeex.speex_bits_init_buffer(&bits, output, temp.Length);
                for (int i = 0; i < frames; i++)
                {
                    NativeSpeex.speex_encode_int(state, input + inOffset + i * frameSize, &bits);
                }
                NativeSpeex.speex_bits_insert_terminator(&bits);
            }
            var written = NativeSpeex.speex_bits_nbytes(&bits);
            new Span<byte>(temp, 0, written).CopyTo(new Span<byte>(outData, outOffset, outCount));
            return written;
        }
    }
}
