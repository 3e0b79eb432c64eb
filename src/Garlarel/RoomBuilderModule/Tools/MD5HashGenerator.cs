/*
 * Turns data into MD5 hex strings, either from raw bytes or from a string encoded as UTF-8.
 */
using System.Security.Cryptography;
using System.Text;

namespace Garlarel.RoomBuilderModule.Tools
{
    public static class MD5HashGenerator
    {
        public static string GetMd5HashBytes(byte[] bytes)
        {
            // The 16-byte hash becomes 32 lowercase hex characters, two per byte.
            var hash = MD5.Create().ComputeHash(bytes);
             
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
        
        public static string GetMd5HashANSI(string input)
        {
            var md5     = MD5.Create();
            var enc     = Encoding.UTF8;
            var hash    = md5.ComputeHash(enc.GetBytes(input));
            
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                var text = hash[i].ToString("x2");
                // Each byte loses a leading zero, so 0x0a gives "a", 0x3f gives "3f" and 0x00
                // gives "0". The result is 16 to 32 characters long and differs from
                // GetMd5HashBytes for the same input.
                sb.Append(CleanFromZerosAtStart(text));
            }
            
            return sb.ToString();
        }

        private static string CleanFromZerosAtStart(string value)
        {
            // A single character is returned as is, so the recursion stops and a zero byte still
            // yields "0".
            if (value.Length == 1)
                return value;
            if (value[0] == '0')
                return CleanFromZerosAtStart(value.Remove(0, 1));
            return value;
        }
    }
}
