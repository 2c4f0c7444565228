/*
 * Reads and writes a whole text file as one Shift_JIS string. Read returns false and leaves value
 * unchanged when the file is missing, and returns true after reading it, even when it is empty.
 * Write creates the file or replaces its content, but the directory must already exist.
 */
using System.IO;
using System.Text;

namespace Calnonor.Domain.Repositories.IO
{
    public class FileReadWriter
    {
        private const string Encode = "shift_jis";

        public static bool Read(string path, ref string value)
        {
            var result = false;
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding(Encode)))
                {
                    value = sr.ReadToEnd();
                    result = true;
                    sr.Close();
                }
            }
            return result;
        }

        public static void Write(string path, string value)
        {
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding(Encode)))
            {
                sw.Write(value);
                sw.Close();
            }
        }
    }
}
