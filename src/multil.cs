using System;
using System.Collections.Generic;
using System.IO;

namespace iSecretary
{
    /// <summary>
    /// Translates the program's texts. lang.txt beside the executable holds one "text=translation"
    /// a line, split at the first '='. It is read once, when the object is made; a text with no
    /// line, or no file at all, stays as it is.
    /// </summary>
    public class multil
    {
        Dictionary<string, string> words = new Dictionary<string, string>();
        public multil()
        {
            string file = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\lang.txt";
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    if (i > 0) words[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
        }
        public string Find(string text)
        {
            string translation;
            if (text != null && words.TryGetValue(text, out translation)) return translation;
            return text;
        }
    }
}
