using System;

namespace csv2excel
{
    public static class MyExtensions
    {
        // Counts the occurrences of c in s. Example: "a""b" holds 3 quote characters.
        public static int CharCount(this string s, char c)
        {
            int count = 0;
            foreach (char ch in s)
            {
                if (ch == c) count++;
            }
            return count;
        }
    }
}
