using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GameModel.Utility
{
    public static class SharpZip
    {
        /// <summary>
        /// Extracts a zip into outFolder, or beside the zip when outFolder is null.
        /// </summary>
        public static void DecomparessFile(string zipFile, string password, string outFolder)
        {
            var zip = new FastZip();
            zip.Password = password;
            zip.ExtractZip(zipFile, outFolder ?? Path.GetDirectoryName(Path.GetFullPath(zipFile)), null);
        }

        /// <summary>
        /// The bytes of the first file entry of the zip held in data[index..index+count].
        /// </summary>
        public static byte[] DeCompress(this byte[] data, int index, int count)
        {
            using (var zip = new ZipInputStream(new MemoryStream(data, index, count)))
            {
                ZipEntry entry;
                while ((entry = zip.GetNextEntry()) != null)
                {
                    if (entry.IsFile)
                    {
                        var output = new MemoryStream();
                        zip.CopyTo(output);
                        return output.ToArray();
                    }
                }
            }
            throw new InvalidDataException("zip holds no file entry");
        }
    }
}
