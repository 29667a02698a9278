using System;

namespace EvlaLix
{
    public class Code64
    {
        /// <summary>Base64 text to a string in the named encoding (Print.LoadXml when Coding is set).</summary>
        public static string DecodeBase64(string encoding, string text)
        {
            return System.Text.Encoding.GetEncoding(encoding).GetString(Convert.FromBase64String(text));
        }
    }
}
