using System.Collections.Generic;
using System.Text;

namespace WpfApp1
{
    /// <summary>
    /// Transliterates a Persian title into Latin letters (Finglish) for the English title.
    /// </summary>
    public static class PersianToEnglish
    {
        /// <summary>
        /// Each Persian letter, its Arabic forms and the Persian digits, mapped to their common
        /// Finglish spelling; the zero-width non-joiner between word parts is dropped.
        /// </summary>
        private static readonly Dictionary<char, string> Letters = new Dictionary<char, string>
        {
            ['ا'] = "a", ['آ'] = "a", ['أ'] = "a", ['إ'] = "e", ['ب'] = "b", ['پ'] = "p",
            ['ت'] = "t", ['ث'] = "s", ['ج'] = "j", ['چ'] = "ch", ['ح'] = "h", ['خ'] = "kh",
            ['د'] = "d", ['ذ'] = "z", ['ر'] = "r", ['ز'] = "z", ['ژ'] = "zh", ['س'] = "s",
            ['ش'] = "sh", ['ص'] = "s", ['ض'] = "z", ['ط'] = "t", ['ظ'] = "z", ['ع'] = "a",
            ['غ'] = "gh", ['ف'] = "f", ['ق'] = "gh", ['ک'] = "k", ['ك'] = "k", ['گ'] = "g",
            ['ل'] = "l", ['م'] = "m", ['ن'] = "n", ['و'] = "v", ['ؤ'] = "o", ['ه'] = "h",
            ['ة'] = "e", ['ی'] = "i", ['ي'] = "i", ['ى'] = "i", ['ئ'] = "e", ['ء'] = "",
            ['\u200C'] = "",
            ['۰'] = "0", ['۱'] = "1", ['۲'] = "2", ['۳'] = "3", ['۴'] = "4",
            ['۵'] = "5", ['۶'] = "6", ['۷'] = "7", ['۸'] = "8", ['۹'] = "9"
        };

        /// <summary>
        /// Spaces and whatever the table does not hold (Latin letters, ASCII digits,
        /// punctuation) pass through unchanged.
        /// </summary>
        public static string ConvertToFinglish(string text)
        {
            var result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (Letters.TryGetValue(c, out string latin))
                {
                    result.Append(latin);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
