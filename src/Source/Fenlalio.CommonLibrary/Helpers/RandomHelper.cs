/*
 * Builds a string of the given number of random digits, each 0 to 9 from Random.Shared; length 3
 * might give "407", and 0 gives an empty string.
 */
namespace Fenlalio.CommonLibrary.Helpers
{
    using System;
    using System.Linq;

    /// <summary>
    /// Random strings of digits.
    /// </summary>
    public static class RandomHelper
    {
        public static string NewZipCode(int length)
        {
            return NewNumberCode(length);
        }

        public static string NewNumberCode(int length)
        {
            return string.Concat(Enumerable.Range(0, length).Select(i => Random.Shared.Next(10)));
        }
    }
}
