/*
 * Holds one string as a symbol, and compares and prints it by that string alone.
 */
using System;

namespace Renlerio.MPC.Common.Compiler
{
    class CfgSymbol
    {
        public string Value { get; private set; }

        public CfgSymbol(string value) {
            Value = value;
        }

        /// <summary>
        /// Uses ordinal string comparison, so two separate instances with the same text are equal.
        /// </summary>
        public bool Equals(CfgSymbol symbol) {
            return Value.Equals(symbol.Value);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
