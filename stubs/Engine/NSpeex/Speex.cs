// Stand-in for NSpeex's BandMode and the native calls behind its encoder/decoder (hands on to Debian's libspeex1).
using System;
using System.Runtime.InteropServices;

namespace NSpeex
{
    public enum BandMode
    {
        Narrow = 0,
        Wide = 1,
        UltraWide = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    struct SpeexBits
    {
        public IntPtr chars;
        public int nbBits;
        public int charPtr;
        public int bitPtr;
        public int owner;
        public int overflow;
        public int buf_size;
        public int reserved1;
        public IntPtr reserved2;
    }

    static unsafe class NativeSpeex
    {
        const string Lib = "libspeex.so.1";

        public const int SET_ENH = 0;
        public const int GET_FRAME_SIZE = 3;
        public const int SET_QUALITY = 4;

        [DllImport(Lib)]
        public static extern IntPtr speex_lib_get_mode(int mode);

        [DllImport(Lib)]
        public static extern IntPtr speex_encoder_init(IntPtr mode);

        [DllImport(Lib)]
        public static extern int speex_encoder_ctl(IntPtr state, int request, int* ptr);

        [DllImport(Lib)]
        public static extern int speex_encode_int(IntPtr state, short* input, SpeexBits* bits);

        [DllImport(Lib)]
        public static extern void speex_encoder_destroy(IntPtr state);

        [DllImport(Lib)]
        public static extern IntPtr speex_decoder_init(IntPtr mode);

        [DllImport(Lib)]
        public static extern int speex_decoder_ctl(IntPtr state, int request, int* ptr);

        [DllImport(Lib)]
        public static extern int speex_decode_int(IntPtr state, SpeexBits* bits, short* output);

        [DllImport(Lib)]
        public static extern void speex_decoder_destroy(IntPtr state);

        [DllImport(Lib)]
        public static extern void speex_bits_init_buffer(SpeexBits* bits, byte* buffer, int bufSize);

        [DllImport(Lib)]
        public static extern void speex_bits_set_bit_buffer(SpeexBits* bits, byte* buffer, int bufSize);

        [DllImport(Lib)]
        public static extern void speex_bits_insert_terminator(SpeexBits* bits);

        [DllImport(Lib)]
        public static extern int speex_bits_nbytes(SpeexBits* bits);
    }
}
