/*
 * Turns the query part of a URL into a dictionary of name/value pairs, using raw substrings with
 * no URL decoding. Null, empty or query-less input gives an empty dictionary.
 */
using System.Collections.Generic;

namespace JalnoTec.Core.Supports
{
    public class HttpSupport
    {
        /// <summary>
        /// Gets the parameter from URL.
        /// </summary>
        /// <returns>The parameter from URL.</returns>
        /// <param name="url">URL.</param>
        public static Dictionary<string, string> GetParamFromUrl(string url)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(url))
                return dic;

            // Only the first '?' marks the query; any later '?' stays inside the values.
            int sIndex = url.IndexOf('?');

            if (sIndex < 0)
                return dic;

            url = url.Substring(sIndex + 1);

            // Empty pieces from "&&" or a trailing '&' are skipped below.
            string[] paraArr = url.Split(new char[] { '&' });

            foreach (var item in paraArr)
            {
                if (string.IsNullOrEmpty(item))
                    continue;

                // The limit of 2 splits only at the first '=', so "b=2=3" gives key "b" with value
                // "2=3".
                string[] itemArr = item.Split(new char[] { '=' }, 2);

                // Items with no '=' are dropped. Repeated keys overwrite, so "x?a=1&b=2=3&c&a=4"
                // yields {a:"4", b:"2=3"}.
                if (itemArr.Length >= 2)
                {
                    dic[itemArr[0]] = itemArr[1];
                }
            }

            return dic;
        }


    }
}
