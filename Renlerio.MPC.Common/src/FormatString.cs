/*
 * Splits a template into literal text and brace-delimited identifiers, keeps named parameters
 * alongside, and renders by substituting each identifier with its parameter's value. Parameters
 * are added fluently through AddParam or SetParam, and each one is wrapped by OnCreateParameter,
 * which a factory delegate or a subclass can replace. Tokens are built once in the constructor
 * from Raw and do not change when parameters are edited later. Identifiers with no matching
 * parameter are written back with their braces, so rendering a partly filled template keeps its
 * placeholders. Json attributes expose the raw text, tokens and parameters for serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Renlerio.MPC.Common
{
    public class FormatString
    {
        [JsonProperty("parameters")]
        public IDictionary<string, FormatParameter> Parameters { get; }

        [JsonProperty("tokens")]
        protected IList<FormatStringToken> Tokens { get; }

        [JsonProperty("raw")]
        public string Raw { get; }

        private readonly Func<object, Func<object, string>, FormatParameter> _createParameterOverride;

        /// <summary>
        /// Copy constructor: re-tokenizes the source's raw text and rebuilds each parameter from
        /// its reference and resolver through this instance's factory, so the copy can wrap
        /// parameters differently from the source.
        /// </summary>
        public FormatString(FormatString text, Func<object, Func<object, string>, FormatParameter> createParameterOverride = null)
        {
            Raw = text.Raw;
            Tokens = tokenizeString(text.Raw);
            Parameters = new Dictionary<string, FormatParameter>();
            _createParameterOverride = createParameterOverride;
            foreach (var parameter in text.Parameters)
            {
                Parameters.Add(parameter.Key, OnCreateParameter(parameter.Value.Reference, parameter.Value.Resolver));
            }
        }

        /// <summary>
        /// Starts with no parameters; text must not be null, because Regex.Matches throws on a null
        /// input.
        /// </summary>
        public FormatString(string text, Func<object, Func<object, string>, FormatParameter> createParameterOverride = null)
        {
            Raw = text;
            Tokens = tokenizeString(text);
            Parameters = new Dictionary<string, FormatParameter>();
            _createParameterOverride = createParameterOverride;
        }

        public static FormatString New(string text) => new FormatString(text, null);

        private static IList<FormatStringToken> tokenizeString(string text)
        {
            var tokens = new List<FormatStringToken>();
            // Each match is either a run of characters containing no braces or one identifier
            // inside a single pair of braces; braces that fit neither form are skipped. For "Hi
            // {name}!" the tokens are Text "Hi ", Identifier "name", Text "!", while "{{a}}"
            // yields only Identifier "a".
            MatchCollection matches = Regex.Matches(text,
                @"
                        ( (?<TEXT>[^\{\}]+) |
                          \{(?<IDENTIFIER>[^\{\}]+)\}
                        )",
                RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

            foreach (Match match in matches)
            {
                var group = match.Groups["IDENTIFIER"];
                if (group.Success)
                {
                    tokens.Add(new FormatStringToken(group.Value, FormatStringTokenType.Identifier));
                }
                else
                {
                    group = match.Groups["TEXT"];
                    if (group.Success)
                    {
                        tokens.Add(new FormatStringToken(group.Value, FormatStringTokenType.Text));
                    }
                }
            }
            return tokens;
        }

        public FormatString AddParam<T>(string name, T parameter) where T : class
        {
            return this.AddParam<T>(name, parameter, null);
        }

        public FormatString AddParam<T>(string name, T parameter, Func<T, string> resolver) where T : class
        {
            // Dictionary.Add throws on a duplicate name. The resolver is wrapped to accept an
            // object and cast it back to T, and without a resolver the wrapper returns null.
            Parameters.Add(name, OnCreateParameter(parameter, (x) => resolver?.Invoke((T)x)));
            return this;
        }

        public FormatString SetParam<T>(string name, T parameter) where T : class
        {
            return this.SetParam<T>(name, parameter, null);
        }

        public FormatString SetParam<T>(string name, T parameter, Func<T, string> resolver) where T : class
        {
            // Unlike AddParam, an existing entry with the same name is replaced instead of
            // throwing.
            Parameters[name] = OnCreateParameter(parameter, (x) => resolver?.Invoke((T)x));
            return this;
        }

        /// <summary>
        /// Every parameter insert passes through here; the constructor's delegate, when given,
        /// takes precedence over a plain FormatParameter.
        /// </summary>
        protected virtual FormatParameter OnCreateParameter(object parameter, Func<object, string> resolver)
        {
            if (_createParameterOverride != null)
            {
                return _createParameterOverride(parameter, resolver);
            }
            return new FormatParameter(parameter, resolver);
        }

        public override string ToString()
        {
            // Each identifier renders as the resolver's result, or, when that is null, the
            // reference if it is a string; a non-string reference without a resolver adds nothing,
            // since appending a null string writes no characters.
            return toString(Parameters, (key, data) => data[key].Resolver?.Invoke(data[key].Reference) ?? data[key].Reference as string);
        }

        private string toString<T>(IDictionary<string, T> data, Func<string, IDictionary<string, T>, string> resolver = null)
        {
            var builder = new StringBuilder();
            foreach (FormatStringToken token in Tokens)
            {
                switch (token.Type)
                {
                    case FormatStringTokenType.Identifier:
                        // Lookup uses the dictionary's default comparer, so identifier names match
                        // case-sensitively.
                        if (data != null && data.ContainsKey(token.Lexeme))
                        {
                            if (resolver != null)
                            {
                                builder.Append(resolver(token.Lexeme, data));
                            }
                            else
                            {
                                builder.Append(data[token.Lexeme]);
                            }
                        }
                        else
                        {
                            // Unknown identifiers are written back unchanged, e.g. "{price}" stays
                            // "{price}" in the output.
                            builder.Append("{" + token.Lexeme + "}");
                        }
                        break;
                    case FormatStringTokenType.Text:
                        builder.Append(token.Lexeme);
                        break;
                    default:
                        // Only reachable for a token type outside the two that the tokenizer
                        // creates.
                        throw new InvalidEnumArgumentException(nameof(token.Type), (int)token.Type, typeof(FormatStringTokenType));
                }
            }
            return builder.ToString();
        }

        public sealed class FormatStringToken
        {
            public FormatStringToken(string lexeme, FormatStringTokenType tokenType)
            {
                Lexeme = lexeme;
                Type = tokenType;
            }

            [JsonProperty("lexeme")]
            public string Lexeme { get; }

            [JsonProperty("type")]
            public FormatStringTokenType Type { get; }
        }

        public sealed class FormatParameter
        {
            private readonly string _text;

            public FormatParameter(object reference, Func<object, string> resolver = null)
            {
                Reference = reference;
                Resolver = resolver;
            }

            /// <summary>
            /// A fixed text takes priority over everything else; Resolver stays null in this form.
            /// </summary>
            public FormatParameter(object reference, string text)
            {
                Reference = reference;
                _text = text;
            }

            [JsonProperty("reference")]
            public object Reference { get; }

            /// <summary>
            /// Falls back from fixed text to resolver output to the reference's ToString, and is
            /// null only when all three give null.
            /// </summary>
            [JsonProperty("text")]
            public string Text => _text ?? Resolver?.Invoke(Reference) ?? Reference?.ToString();

            public Func<object, string> Resolver { get; }
        }
    }
}
