/*
 * Generates random passwords from character sets chosen by dynamic settings, and checks typed
 * passwords against the same settings. Generate reads the length and enforcement flags, joins the
 * matching character sets with '|', and splits them back into parts. It then draws a share of
 * characters from each part through GetBase and reorders the result with random keys. Every random
 * index comes from Next, which draws from one shared RNGCryptoServiceProvider.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Zenvelia.Data
{
    public static class Password
    {
        public static string Generate()
        {
            int pwLength = Convert.ToInt32(DynamicSettings.Settings.DefaultPasswordLength);
            string appendType = "";

            // Default
            appendType += RandomPasswordGenerator.FormPassword(Type.Default);

            if (Convert.ToBoolean(DynamicSettings.Settings.EnforceNumeric))
                appendType += "|" + RandomPasswordGenerator.FormPassword(Type.Numeric);

            if (Convert.ToBoolean(DynamicSettings.Settings.EnforceUpperLowerCasePassword))
                appendType += "|" + RandomPasswordGenerator.FormPassword(Type.UpperLowerCase);

            if (Convert.ToBoolean(DynamicSettings.Settings.EnforceSpecialCharacters))
                appendType += "|" + RandomPasswordGenerator.FormPassword(Type.SpecialCharacters);

            string[] type = appendType.Split('|');
            // Each part gets an equal floor share, and the last part takes the remainder. With
            // length 10 and all four sets, each share is 2 and the last set gets 10 - 6 = 4
            // characters.
            int typeLength = pwLength / type.Count();

            int counter = 0;
            string str = "";

            //Add Password Parts
            for (int i = 0; i < type.Count(); i++)
            {
                if (counter + typeLength > pwLength) typeLength--;
                else if (type.Count() - 1 == i)
                    typeLength = pwLength - counter;

                str += RandomPasswordGenerator.GetBase(typeLength, type[i]);
                counter += typeLength;
            }

            // Shuffle
            return new string(str.ToCharArray().OrderBy(x => RandomPasswordGenerator.Next(int.MaxValue)).ToArray());
        }

        /// <summary>
        /// Produces character sets and random picks for Generate. The picks use unbiased
        /// cryptographic integers.
        /// </summary>
        public static class RandomPasswordGenerator
        {
            private static readonly RNGCryptoServiceProvider _random = new RNGCryptoServiceProvider();

            public static string FormPassword(Type type)
            {
                switch (type)
                {
                    // Type.Default has no case of its own, so it falls here and yields lowercase
                    // letters.
                    default:
                        return "abcdefghijklmnopqrstuvwxyz";
                    case Type.Numeric:
                        return "0123456789";
                    case Type.UpperLowerCase:
                        return "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                    case Type.SpecialCharacters:
                        return "!@#$%^*()_{}[]:-";
                }
            }

            public static string GetBase(int length, string part)
            {
                var characters = part.ToCharArray();
                StringBuilder sb = new StringBuilder(length);
                for (int i = 0; i < length; i++)
                {
                    // Each character is picked independently, so repeats within a part are
                    // possible.
                    sb.Append(characters[Next(characters.Count())]);
                }

                return sb.ToString();
            }

            internal static int Next(int maxValue)
            {
                // A zero or negative bound returns 0 without reading the generator.
                if (maxValue <= 0) return 0;

                byte[] bytes = new byte[4];
                // Drawn values at or above limit are rejected so every remainder is equally
                // likely. For maxValue 10, limit is 4294967290, and 4294967290 values divide
                // evenly into ten residues.
                uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
                uint value;
                do
                {
                    _random.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);

                return (int)(value % (uint)maxValue);
            }
        }

        public enum Type
        {
            Numeric,
            UpperLowerCase,
            SpecialCharacters,
            Default
        }

        public static bool Validate(string manual)
        {
            int pwLength = Convert.ToInt32(DynamicSettings.Settings.DefaultPasswordLength);
            bool reqNumeric = Convert.ToBoolean(DynamicSettings.Settings.EnforceNumeric);
            bool reqCase = Convert.ToBoolean(DynamicSettings.Settings.EnforceUpperLowerCasePassword);
            bool reqSpecialChars = Convert.ToBoolean(DynamicSettings.Settings.EnforceSpecialCharacters);

            bool numeric = false;
            bool caseLetters = false;
            bool special = false;

            // Shorter input leaves every flag false, so any enforced rule then fails below.
            if (manual.Length >= pwLength)
            {
                if (reqNumeric && !numeric)
                    numeric = manual.Any(char.IsDigit);

                if (reqCase && !caseLetters)
                    caseLetters = manual.Any(char.IsUpper) && manual.Any(char.IsLower);

                if (reqSpecialChars && !special)
                    special = manual.Any(char.IsSymbol) || manual.Any(char.IsSeparator) || manual.Any(char.IsPunctuation);
            }

            if (reqNumeric && !numeric)
                return false;

            if (reqCase && !caseLetters)
                return false;

            if (reqSpecialChars && !special) return false;

            return true;
        }

        private static bool IsLetter(char c)
        {
            return ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
        }

        private static bool IsDigit(char c)
        {
            return (c >= '0' && c <= '9');
        }

        private static bool IsSymbol(char c)
        {
            return (c > ' ' && c < 127 && !IsDigit(c) && !IsLetter(c));
        }
    }
}
