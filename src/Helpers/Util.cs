using System.Linq;

namespace Quavenor.Helpers
{
    public static class Util
    {
        /// <summary>Removes punctuation from both ends of the text.</summary>
        public static string TrimPunctuation(this string value)
        {
            var start = value.TakeWhile(char.IsPunctuation).Count();
            var end = value.Length - value.Reverse().TakeWhile(char.IsPunctuation).Count();
            return start >= end ? string.Empty : value.Substring(start, end - start);
        }
    }
}
