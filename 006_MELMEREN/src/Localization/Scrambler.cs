namespace MELMEREN.Localization
{
    /// <summary>
    /// Pseudo localization engine that scrambles strings to ensure that 
    /// all instances of hard coded strings are removed.
    /// </summary>
    public sealed class Scrambler
    {
        #region Private fields

        /// <summary>
        /// Index-aligned with oldStrings: the character at each position here maps to the one at
        /// the same position there, so both strings must keep equal length and order.
        /// </summary>
        const string newStrings    = 
            "àáâãäåçèéêëìíîïðòóôõöøùúûüýÿÀÁÂÃÄÅÇÈÉÊËÌÍÎÐÓÒÔÖØÙÚÛÜÝāĂăĄąĆćĈĉĊċČčĎďĐđĒēĔĕĖėĘęěĜĝĞğĠġĢģĤĥĦħĨĩĪīĬĭįİıĴĵĶķĹĺŃńŅņŇňŉŌōŎŏŐőŔŕŖŗŘřŚśŜŞşŠšŢţŤťŦŧŨũŪūŬŭŮůŰűŲųŶŷŸŹźŻżŽžſƯưǍǎǏǐǑǒǓǔǕǖǗǙǚǛǜǺǻ";

        const string oldStrings =
            "aaaaaaceeeeiiiiooooooouuuuyyAAAAAACEEEEIIIDOOOOOUUUUYaAaAaCcCcCcCcDdDdEeEeEeEeeGgGgGgGgHhHhIiIiIiIiIJjKkLlNnNnNnnOoOoOoRrRrRrSsSSsSsTtTtTtUuUuUuUuUuUuYyYZzZzZziUuAaIiOoUuUuUUuUuAa";

        /// <summary>
        /// Lower-case only, index-aligned with oldStringsLower in the same way.
        /// </summary>
        const string newStringsLower =
            "àáâãäåçèéêëìíîïðòóôõöøùúûüýÿāăąćĉċčďđēĕėęěĝğġģĥħĩīĭįıĵķĺńņňŉōŏőŕŗřśşšţťŧũūŭůűųŷźżžſưǎǐǒǔǖǚǜǻ";
            
        const string oldStringsLower =
            "aaaaaaceeeeiiiiooooooouuuuyyaaaccccddeeeeegggghhiiiiijklnnnnooorrrssstttuuuuuuyzzziuaiouuuua";


        /// <summary>
        /// Default expansion (70%)
        /// </summary>
        public const float DefaultExpansion = (float)0.7;

        /// <summary>
        /// Maps each base character from oldStrings to every accented variant that strips back to
        /// it. Filled once by the static constructor and read only afterwards.
        /// </summary>
        static System.Collections.Hashtable table;

        #endregion

        /// <summary>
        /// Removes the culture specific characters from a character.
        /// </summary>
        /// <param name="character">Character to convert to non-culture specific character.</param>
        /// <returns>The non-culture specific character.</returns>
        public static char RemoveCulture(char character)
        {
            // A character not in the table is returned unchanged, so plain ASCII and unlisted
            // scripts pass through.
            int index = newStrings.IndexOf(character);
            if (index >= 0)
                return oldStrings[index];
            else
                return character;
        }

        /// <summary>
        /// Removes the culture specific characters from a character.
        /// </summary>
        /// <param name="character">Character to convert to lower case non-culture specific character.</param>
        /// <returns>The lower case non-culture specific character.</returns>
        public static char RemoveCultureLower(char character)
        {
            int index = newStringsLower.IndexOf(character);
            if (index >= 0)
                return oldStringsLower[index];
            else
                return character;
        }

        /// <summary>
        /// Removes the culture specific characters from a string.
        /// </summary>
        /// <param name="text">Text to convert to non-culture specific.</param>
        /// <param name="toLower">if set to <c>true</c> the result is converted to lower case.</param>
        /// <returns>The non-culture specific string.</returns>
        public static string RemoveCulture(string text, bool toLower)
        {
            if (text == null)
                return null;

            System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);

            for (int i = 0; i < text.Length; i++)
            {
                // The accent is stripped before lowering, so an upper-case accented letter gives
                // its plain lower-case base.
                if (toLower)
                    result.Append(char.ToLower(RemoveCulture(text[i])));
                else
                    result.Append(RemoveCulture(text[i]));
            }
            return result.ToString();
        }

        // Disallow instansiate the class.
        Scrambler()
        {

        }

        static Scrambler()
        {
            table = new System.Collections.Hashtable();

            // Duplicate base letters collect several variants under one key, in table order.
            for (int counter = 0; counter < oldStrings.Length; counter++)
            {
                System.Collections.Generic.List<char> chars = (System.Collections.Generic.List<char>)table[oldStrings[counter]];
                if (chars == null)
                    table[oldStrings[counter]] = chars = new System.Collections.Generic.List<char>();

                chars.Add(newStrings[counter]);
            }
        }

        /// <summary>
        /// Scrambles the string using a default expansion ratio.
        /// </summary>
        /// <param name="input">The string to scramble.</param>
        /// <returns>Scrambled string with text expansion.</returns>
        public static string ScrambleString(string input)
        {
            if (input == null)
                throw new System.ArgumentNullException("input");

            float expansion = DefaultExpansion;
            // Strings shorter than 4 characters get a larger integer expansion: length 0 gives
            // 12/4-1 = 2, lengths 1 and 2 give 1, length 3 gives 12/7-1 = 0.
            if (input.Length * 2 + 4 < 12)
                expansion = 12 / (input.Length + 4) - 1;

            return ScrambleString(input, expansion);
        }

        /// <summary>
        /// Scrambles the string using the specified expansion ratio.
        /// </summary>
        /// <param name="input">The string to scramble.</param>
        /// <param name="expansion">Desired expansion ratio.</param>
        /// <returns>Scrambled string with text expansion.</returns>
        public static string ScrambleString(string input, float expansion)
        {
            return ScrambleString(input, expansion, true);
        }

        /// <summary>
        /// Scrambles the string using the specified expansion ratio.
        /// </summary>
        /// <param name="input">The string to scramble.</param>
        /// <param name="expansion">Desired expansion ratio.</param>
        /// <param name="skipBraces">Do not translate strings within "{}" used in formatting strings.</param>
        /// <returns>Scrambled string with text expansion.</returns>
        public static string ScrambleString(string input, float expansion, bool skipBraces)
        {
            if (input == null)
                throw new System.ArgumentNullException("input");
            if (expansion < 0)
                throw new System.ArgumentOutOfRangeException("expansion");
            
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Each input character adds 1 + expansion here. A letter emits floor(bufferWidth)
            // copies and keeps the fraction. With 0.7, the first letter sees 1.7 and emits 1; the
            // next sees 2.4 and emits 2. Width added by non-letters is spent at the next letter.
            float bufferWidth = 0;
            int counter;
            bool isInSkipBraces;
            System.Random random = new System.Random();

            for (counter = 0; counter < input.Length; counter++)
            {
                // Append extra width
                bufferWidth += 1 + expansion;

                // Fetch next char
                char ch = input[counter];

                // Check for escaped string
                if (ch == '\\')
                {
                    result.Append(ch);
                    // The backslash itself takes no width, and neither do the characters copied up
                    // to and including the closing backslash. An unclosed escape copies the rest
                    // of the input verbatim.
                    bufferWidth -= 1 + expansion;
                    counter++;
                    while (counter < input.Length)
                    {
                        ch = input[counter];
                        result.Append(ch);
                        if (ch == '\\')
                            break;

                        counter++;
                    }
                }
                // Check the brace skip mode
                else if (skipBraces && ch == '{')
                {
                    result.Append(ch);
                    isInSkipBraces = true;
                    while (isInSkipBraces)
                    {
                        counter++;
                        if (counter >= input.Length)
                            break;
                        bufferWidth += 1 + expansion;
                        ch = input[counter];
                        result.Append(ch);
                        if (ch == '}')
                            isInSkipBraces = false;
                    }

                }
                // We have a letter, replace it with randomly chosen accented variants
                else if (!char.IsWhiteSpace(ch) && char.IsLetter(ch))
                {
                    // Insert virtual letters if needed
                    while (bufferWidth >= 1)
                    {
                        bufferWidth--;

                        // Letters with no accented variants are repeated unchanged so the
                        // expansion still applies.
                        if (table[ch] != null)
                        {
                            System.Collections.Generic.List<char> chars;
                            chars = (System.Collections.Generic.List<char>)table[ch];

                            // The upper bound is Count + 1 and is then clamped, so the last
                            // variant is picked twice as often. With 2 variants, rnd is 0..2 and
                            // both 1 and 2 give index 1.
                            int rnd = random.Next(0, chars.Count + 1);
                            if (rnd >= chars.Count)
                                rnd = chars.Count - 1;

                            result.Append(chars[rnd]);
                        }
                        else
                            result.Append(ch);
                    }
                }
                else
                    result.Append(ch);
            }

            // The output always starts with "##" and ends with "$$", even for empty input.
            return "##" + result.ToString() + "$$";
        }
    }
}
