/*
 * Breaks text into chunks of limited width, in one of two ways depending on whether the input
 * contains CRLF line breaks.
 */
using System;
using System.Collections.Generic;
using RentaRa.Common;

namespace RentaRa.Utils
{
    public static class TextUtil
    {
        /// <summary>
        /// Розбиває текст по рядках по певній кількості символів
        /// </summary>
        public static List<string> WordWrap(string p_Input, int p_MaxCharacters)
        {
            List<string> lines = new List<string>();

            try
            { 
                // Without CRLF the text is cut into fixed-size pieces, ignoring word boundaries;
                // for example "abcdefg" with 3 gives "abc", "def", "g".
                if (!p_Input.Contains("\r\n"))
                {
                    for (int i = 0; i < p_Input.Length; i += p_MaxCharacters)
                        lines.Add(p_Input.Substring(i, Math.Min(p_MaxCharacters, p_Input.Length - i)));
                }
                else
                {
                    // With CRLF the lines are joined with spaces into groups, and a group is
                    // flushed when adding the next line would pass the limit. For example "a",
                    // "bb", "c" with 4 gives "a bb" and "c". A single overlong line is kept whole,
                    // not cut.
                    string[] originalLines = p_Input.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    string stringForAdd = "";

                    foreach (string s in originalLines)
                    {
                        if ((stringForAdd + s).Length > p_MaxCharacters)
                        {
                            lines.Add(stringForAdd.Trim());
                            stringForAdd = "";
                        }
                        stringForAdd += $"{s} ";
                    }
                    if (stringForAdd.Length > 0)
                        lines.Add(stringForAdd.Trim());
                }
            }
            catch (Exception ex)
            {
                // Any exception, a null input for one, is logged, and the lines built so far are
                // returned.
                AppLog.Error("RestaurantSalesViewModel", "WordWrap", ex.ToString(), "");
            }

            return lines;
        }
    }
}
