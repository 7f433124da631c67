// Stand-in of TGlib: TGEncode, the reversible encoding of the request bodies. Our own choice: base64url
// (RFC 4648 §5: '-' and '_', no '=' padding) of the UTF-8 bytes. The game server stand-in decodes it.
using System;
using System.Text;

namespace TGlib
{
    public static class TGEncode
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Decode(string encoded)
        {
            string base64 = encoded.Replace('-', '+').Replace('_', '/');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
        }
    }
}
