/*
 * Turns a typed or scanned code string into a numeric ident. A digit string of at most eight
 * characters is read as a plain number. Otherwise a string made only of letters is read as a
 * base-26 number, and anything else gives a result with no ident. IsEANGueltig separately checks
 * the check digit of an EAN-13 code.
 */
namespace de.BrileTia.Infoman.DBA
{
    public static class CodeEingabe
    {
        public const int EAN13Length = 13;

        /// <summary>
        /// Returns null for blank input. The numeric test runs first, so "123" never reaches the
        /// letter decoding. Mixed input such as "A1" matches neither test and comes back as Unknown
        /// with a null Ident.
        /// </summary>
        public static CodeResult GetIdentFromString(string str, bool resolveEeanFromDB)
        {
            if (string.IsNullOrWhiteSpace(str))
                return null;

            int i;

            if (TryGetFromNormalIdent(str, out i))
                return new CodeResult(str, i, CodeType.Normalident);

            if (TryGetFromCode39(str, out i))
                return new CodeResult(str, i, CodeType.Code39);

            return new CodeResult(str, null, CodeType.Unknown);
        }

        public static unsafe bool IsEANGueltig(string str)
        {
            if (str.Length != EAN13Length)
                return false;

            fixed (char* strp = str)
            {
                int s = 0;
                for (int i = 0; i < EAN13Length; i++)
                {
                    char c = strp[i];
                    // Any non-digit leaves the loop and falls through to the false result.
                    if (c < 0x30 || c > 0x39)
                        break;

                    int t = c - 0x30;

                    if (i < 12)
                    {
                        int x = 1;

                        // Weights alternate over the first twelve digits: even indices count once,
                        // odd indices count three times.
                        if (i % 2 != 0)
                            x = 3;

                        s += t * x;
                    }
                    else
                    {
                        // The last digit must equal the distance from the sum up to the next
                        // multiple of ten, taken modulo 10. A sum of 89 needs (90 - 89) % 10 = 1,
                        // and a sum of 90 needs (100 - 90) % 10 = 0.
                        return t == (((s / 10 + 1) * 10) - s) % 10;
                    }
                }
            }

            return false;
        }

        public static unsafe bool TryGetFromCode39(string str, out int res)
        {
            res = 0;
            if (string.IsNullOrWhiteSpace(str))
                return false;

            str = str.ToUpper();

            fixed (char* strp = str)
            {
                int s = 0;

                for (int i = 0; i < str.Length; i++)
                {
                    char c = strp[i];

                    // After upper-casing, A to Z count as digits 0 to 25, so "BA" gives 26*1 + 0 =
                    // 26. Because A is 0, leading A's add nothing: "AB" and "B" both give 1.
                    if (c >= 0x41 && c <= 0x5A)
                    {
                        s = 26 * s + (c - 0x41);
                    }
                    else
                    {
                        return false;
                    }
                }

                res = s;
                return true;
            }
        }

        public static bool TryGetFromNormalIdent(string str, out int res)
        {
            res = 0;

            if (string.IsNullOrWhiteSpace(str))
                return false;

            // Eight characters at most keeps any digit string within int range, since 99999999
            // fits.
            if (str.Length > 8)
                return false;

            if (int.TryParse(str, out res))
                return true;

            return false;
        }
    }

    public class CodeResult
    {
        public CodeResult(string source, int? ident, CodeType type)
        {
            Source = source;
            Ident = ident;
            Type = type;
        }

        public int? Ident { get; private set; }

        public bool IdentFound { get { return Ident != null; } }

        public string Source { get; private set; }

        public CodeType Type { get; private set; }
    }
    
}
