using System;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.Common;

namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Handles replacing tokens within a string.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough()]
	public sealed class TokenString
	{
		private string _value;

		public TokenString()
		{
		}

		public TokenString(string value)
		{
			_value = value;
		}

		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		/// <summary>
		/// Performs token replacement but makes no assumptions about how to
		/// parse the tokens and instead requires that the logic be provided.
		/// </summary>
		/// <param name="callback">The callback.</param>
		public string PerformReplacement(TokenStringCallback callback)
		{
			// With no callback or no text, this overload returns the text unchanged, turning null
			// text into an empty string.
			if (callback == null || _value == null)
				return _value ?? string.Empty;

			TokenWorker instance = new TokenWorker(_value, callback);
			return instance.ReplaceTokens();
		}

		/// <summary>
		/// Performs token replacement but makes no assumptions about how to
		/// parse the tokens and instead requires that the logic be provided.
		/// </summary>
		/// <param name="callback">The callback.</param>
		/// <param name="state">State passed to callback.</param>
		public string PerformReplacement<T>(TokenStringCallback<T> callback, T state)
		{
			// Unlike the overload without state, null text comes back as null here rather than as
			// an empty string.
			if (callback == null || _value == null)
				return _value;

			TokenWorker<T> instance = new TokenWorker<T>(_value, callback, state);
			return instance.ReplaceTokens();
		}

		/// <summary>
		/// Holds the text, callback and state so the MatchEvaluator can pass the same state to the
		/// callback for every token.
		/// </summary>
		private sealed class TokenWorker<T>
		{
			private readonly string _value;
			private readonly TokenStringCallback<T> _callback;
			private readonly T _state;

			public TokenWorker(string value, TokenStringCallback<T> callback, T state)
			{
				_value = value;
				_callback = callback;
				_state = state;
			}

			public string ReplaceTokens()
			{
				RegTokenString regex = new global::Renlerio.RegexLib.Common.RegTokenString();
				// Each match is replaced by whatever the callback returns; text between matches is
				// copied unchanged.
				return regex.Replace(_value, new MatchEvaluator(replaceEval));
			}

			private string replaceEval(Match match)
			{
				// Group names must match the names defined in RegTokenString's pattern.
				var token = match.Groups["TOKEN"];
				var data = match.Groups["DATA"];

				// Groups returns an unsuccessful group whose Value is empty when DATA did not take
				// part, so the callback then gets an empty string.
				return _callback.Invoke(token.Value, data == null ? null : data.Value, _state);
			}
		}

		private sealed class TokenWorker
		{
			private readonly string _value;
			private readonly TokenStringCallback _callback;

			public TokenWorker(string value, TokenStringCallback callback)
			{
				_value = value;
				_callback = callback;
			}

			public string ReplaceTokens()
			{
				RegTokenString regex = new global::Renlerio.RegexLib.Common.RegTokenString();
				return regex.Replace(_value, new MatchEvaluator(replaceEval));
			}

			private string replaceEval(Match match)
			{
				var token = match.Groups["TOKEN"];
				var data = match.Groups["DATA"];

				return _callback.Invoke(token.Value, data == null ? null : data.Value);
			}
		}
	}
}
