/*
 * Wraps JSON text as Base64 of its UTF-8 bytes and unwraps it again. A null on encode, or a null
 * or blank string on decode, gives an empty string. Input that is not valid Base64 makes
 * FromBase64String throw FormatException.
 */
using System;
using System.Text;

namespace QuariDor.Repositories.Utils
{
    public static class JsonOfficeUtils
    {
        internal static string DecodeJsonFromBase64(string b64)
        {
            if (string.IsNullOrWhiteSpace(b64)) return "";
            byte[] bytes = Convert.FromBase64String(b64);
            return Encoding.UTF8.GetString(bytes);
        }

        internal static string EncodeJsonToBase64(string json)
        {
            if (json == null) return "";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }
    }
}
