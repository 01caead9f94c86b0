// Stand-in for the maker's testing framework (Brarovo.Framework.Testing): random test data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brarovo.Framework.Testing
{
    public static class Rand
    {
        private static readonly Random Random = new Random();

        /// <summary>One of the items, picked at random; also called as an extension, items.GetRandom().</summary>
        public static T GetRandom<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            if (list.Count == 0)
                throw new ArgumentException("No items to choose from.", nameof(items));
            return list[Random.Next(list.Count)];
        }

        public static int GetRandomInt32(int minValue, int maxValue)
        {
            return Random.Next(minValue, maxValue);
        }

        /// <summary>Letters and digits of the Latin alphabet.</summary>
        public static string GetRandomString(int length)
        {
            return FromAlphabet("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length);
        }

        /// <summary>Printable characters of the Latin-1 range.</summary>
        public static string GetRandomStringLatin1(int length)
        {
            var builder = new StringBuilder(length);
            for (var i = 0; i < length; i++)
                builder.Append((char)Random.Next(0x21, 0x7F));
            return builder.ToString();
        }

        public static string GetRandomStringNumber(int length)
        {
            return FromAlphabet("0123456789", length);
        }

        /// <summary>Characters outside the Basic Multilingual Plane, written as surrogate pairs: each counts as one symbol.</summary>
        public static string GetRandomStringSurrogateSymbols(int length)
        {
            var builder = new StringBuilder(length * 2);
            for (var i = 0; i < length; i++)
                builder.Append(char.ConvertFromUtf32(Random.Next(0x1F300, 0x1F600)));
            return builder.ToString();
        }

        private static string FromAlphabet(string alphabet, int length)
        {
            var builder = new StringBuilder(length);
            for (var i = 0; i < length; i++)
                builder.Append(alphabet[Random.Next(alphabet.Length)]);
            return builder.ToString();
        }
    }
}
