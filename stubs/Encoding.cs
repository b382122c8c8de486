// A small working replacement for the maker's Encoding library, which cannot be had here.
// It holds only the members that the Programming library calls.
using System.Collections.Generic;
using System.Linq;

namespace Encoding
{
    public static class Hex
    {
        /// <summary>
        /// Two hex digits a byte, a space between bytes when spaced, upper case when upperCase.
        /// </summary>
        public static string ToHexString(IEnumerable<byte> bytes, bool spaced, bool upperCase)
        {
            return string.Join(spaced ? " " : "", bytes.Select(value => value.ToString(upperCase ? "X2" : "x2")));
        }

        public static string ToHexString(byte value, bool spaced, bool upperCase)
        {
            return ToHexString(new[] { value }, spaced, upperCase);
        }
    }
}
