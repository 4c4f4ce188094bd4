// Stand-in for Unity's UnityEngine.Texture, Texture2D and Sprite (engine not available here): size read from the PNG/JPEG header.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// Only the width and height are read from a PNG or JPEG header, unlike Unity, which
        /// decodes the pixels into the texture; no pixel data is kept here.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            if (data == null || !(ReadPngSize(data, out w, out h) || ReadJpegSize(data, out w, out h)))
            {
                m_Width = 8;
                m_Height = 8;
                return false;
            }
            m_Width = w;
            m_Height = h;
            return true;
        }

        static int BigEndian(byte[] d, int offset, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[offset + i];
            }
            return v;
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = 0;
            h = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (d[i] != signature[i])
                {
                    return false;
                }
            }
            if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
            {
                return false;
            }
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = 0;
            h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 4 <= d.Length)
            {
                if (d[i] != 0xFF)
                {
                    return false;
                }
                byte marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                int length = BigEndian(d, i + 2, 2);
                bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (frame)
                {
                    if (i + 9 > d.Length)
                    {
                        return false;
                    }
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
    }
}
