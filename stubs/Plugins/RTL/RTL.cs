// Stand-in for the RTL text library (RTLService.RTL): turns Arabic text in reading order into the order and
// letter shapes a left-to-right label draws (joined presentation forms, lam-alef ligatures, right-to-left runs
// reversed, left-to-right runs such as Latin words and numbers kept). NumberFormat.ARABIC also writes digits as
// Arabic-Indic digits. Without lineByLine the whole text is one run, so its lines come out in reverse order.
using System;
using System.Text;

namespace RTLService
{
    public static class RTL
    {
        public enum NumberFormat
        {
            ARABIC,
            VISUAL
        }

        // Number of presentation forms (isolated, final, initial, medial) of U+0621..U+063A and U+0641..U+064A,
        // in the order of the Arabic Presentation Forms-B block that starts at U+FE80.
        const string Forms1 = "12222424244444222244444444", Forms2 = "4444444224";
        static readonly int[] formBase = new int[0x64B - 0x621];

        static RTL()
        {
            int b = 0xFE80;
            for (int c = 0x621; c < 0x64B; c++)
            {
                formBase[c - 0x621] = b;
                if (c != 0x640) b += Forms((char)c);
            }
        }

        static int Forms(char c)
        {
            if (c >= '\u0621' && c <= '\u063A') return Forms1[c - 0x621] - '0';
            if (c >= '\u0641' && c <= '\u064A') return Forms2[c - 0x641] - '0';
            return c == '\u0640' ? 4 : 0;
        }

        static bool Transparent(char c)
        {
            return (c >= '\u064B' && c <= '\u0652') || c == '\u0670';
        }

        static bool IsRtl(char c)
        {
            return (c >= '\u0590' && c <= '\u06FF' && !char.IsDigit(c)) || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        static bool IsLtr(char c)
        {
            return char.IsLetterOrDigit(c) && !IsRtl(c);
        }

        static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }

        public static string Convert(string text, NumberFormat format, bool lineByLine = false)
        {
            if (string.IsNullOrEmpty(text)) return text;
            if (lineByLine)
            {
                string[] lines = text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                    lines[i] = Convert(lines[i], format);
                return string.Join("\n", lines);
            }
            char[] a = Shape(text, format).ToCharArray();
            Array.Reverse(a);
            for (int i = 0; i < a.Length; i++)
                a[i] = Mirror(a[i]);
            for (int i = 0; i < a.Length; )
            {
                if (!IsLtr(a[i])) { i++; continue; }
                int end = i;
                for (int j = i; j < a.Length && !IsRtl(a[j]) && a[j] != '\n'; j++)
                    if (IsLtr(a[j])) end = j;
                Array.Reverse(a, i, end - i + 1);
                for (int j = i; j <= end; j++)
                    a[j] = Mirror(a[j]);
                i = end + 1;
            }
            return new string(a);
        }

        static char Neighbour(string s, int i, int step)
        {
            for (i += step; i >= 0 && i < s.Length; i += step)
                if (!Transparent(s[i])) return s[i];
            return '\0';
        }

        static string Shape(string s, NumberFormat format)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (format == NumberFormat.ARABIC && c >= '0' && c <= '9')
                {
                    sb.Append((char)(c - '0' + 0x660));
                    continue;
                }
                int forms = Forms(c);
                if (forms == 0 || c == '\u0640')
                {
                    sb.Append(c);
                    continue;
                }
                bool joinPrev = forms > 1 && Forms(Neighbour(s, i, -1)) == 4;
                char next = Neighbour(s, i, 1);
                int lig = c != '\u0644' || i + 1 >= s.Length ? 0
                    : s[i + 1] == '\u0622' ? 0xFEF5 : s[i + 1] == '\u0623' ? 0xFEF7 : s[i + 1] == '\u0625' ? 0xFEF9 : s[i + 1] == '\u0627' ? 0xFEFB : 0;
                if (lig != 0)
                {
                    sb.Append((char)(lig + (joinPrev ? 1 : 0)));
                    i++;
                    continue;
                }
                bool joinNext = forms == 4 && Forms(next) > 1;
                int form = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                sb.Append((char)(formBase[c - 0x621] + form));
            }
            return sb.ToString();
        }
    }
}
