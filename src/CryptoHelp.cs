using System;
using System.IO;
using System.Text;

public static class CryptoHelp
{
    public static string MD5(Stream stream)
    {
        return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(stream));
    }

    public static string MD5(byte[] data, int index, int count)
    {
        return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(new ReadOnlySpan<byte>(data, index, count)));
    }

    /// <summary>
    /// XOR with the key's UTF-8 bytes, cycled; the same call encrypts. An empty key leaves the data as it is.
    /// </summary>
    public static byte[] Decrypt(byte[] data, string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return data;
        }
        byte[] k = Encoding.UTF8.GetBytes(key);
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            result[i] = (byte)(data[i] ^ k[i % k.Length]);
        }
        return result;
    }
}
