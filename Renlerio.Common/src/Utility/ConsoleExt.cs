/*
 * Reads a line from the console without echoing it, building the typed characters into a
 * SecureString and drawing one mask character for each. The cursor column, measured from the
 * column where reading began, is the edit position. Left and Right arrows move within the text,
 * and Backspace removes the character before the cursor. Reading ends only on Enter, and other
 * control keys are ignored.
 */
using System;
using System.Security;

namespace Renlerio.Common.Utility {

    /// <summary>
    /// Extensions for the C# Console class
    /// </summary>
    public static class ConsoleExt {

        /// <summary>
        /// Prompts for a hidden password string.
        /// </summary>
        public static SecureString ReadSecureString(char maskChar = '*') {
            var pass = new SecureString();
            // Column where input starts. Index i of pass is drawn at column start + i, so the
            // cursor column minus start is the edit position.
            int start = Console.CursorLeft;
            while (true) {
                var key = Console.ReadKey(intercept: true);
                if (char.IsControl(key.KeyChar)) {

                    // Return the pass on Enter
                    if (key.Key == ConsoleKey.Enter) {
                        Console.WriteLine();
                        break;
                    }

                    // Delete the last char on Backspace
                    if (key.Key == ConsoleKey.Backspace && Console.CursorLeft > start) {
                        // Every character shows as the same mask, so a removal is redrawn by
                        // blanking the last mask column instead of shifting the rest. For example,
                        // with start 10 and three characters, a cursor at 12 removes index 1,
                        // blanks column 12 and leaves the cursor at 11.
                        if ((Console.CursorLeft - start - 1) < pass.Length) {
                            pass.RemoveAt(Console.CursorLeft - start - 1);
                            int left = Console.CursorLeft;
                            Console.CursorLeft = start + pass.Length;
                            Console.Write(' ');
                            Console.CursorLeft = left = left - 1;
                        }

                    } else if (key.Key == ConsoleKey.RightArrow) {
                        if (Console.CursorLeft < start + pass.Length) {
                            Console.CursorLeft = Console.CursorLeft + 1;
                        }

                    } else if (key.Key == ConsoleKey.LeftArrow) {
                        if (Console.CursorLeft > start) {
                            Console.CursorLeft = Console.CursorLeft - 1;
                        }

                    }

                } else {
                    // Inserts at the cursor's index, then writes one more mask at the end of the
                    // masked run (start + new length - 1). The cursor then moves one column right
                    // of where it was, so inserting mid-text looks the same as appending.
                    pass.InsertAt(Console.CursorLeft - start, key.KeyChar);
                    int left = Console.CursorLeft;
                    Console.CursorLeft = start + pass.Length - 1;
                    Console.Write(maskChar);
                    Console.CursorLeft = left = left + 1;
                }

            }
            return pass;
        }

    }

}
