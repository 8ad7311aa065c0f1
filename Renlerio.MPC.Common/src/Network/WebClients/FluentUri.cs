using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Renlerio.MPC.Common.Network.WebClients
{
	/// <summary>
	/// API paths and query strings can be difficult to write safely from scratch. As it satisfies a need to carry an arbitrary number of query parameters,
	/// we can provide a UriBuilder-adjacent type that can make using the API somewhat more palettable.
	/// </summary>
	public sealed class FluentUri : HashSet<(string, string)>
	{
		/// <summary>
		/// A navigatable path, alsso known as an endpoint.  Multiple can be stated, but length check and validation will not be performed.
		/// A path or endpoint, in this case, is the Uri resource that will be appended to the WebApiClient's base
		/// uri via the Uri constructor.
		/// </summary>
		private readonly string[] _pathElements;

		#region Fragment Helpers

		/// <summary>
		/// Additional fragments the caller wishes to see exposed in their HttpRequest's uri.
		/// This intended for SearchApi queries where the Uri should expose thjose changes to the WebApi Uri.
		/// Frankly this is an odd corner case, and needs to be managed by the API documentation provider.
		/// </summary>
		private HashSet<(string, string)> _fragments;
		/// <summary>
		/// The set is created lazily, so Build can test the null field and skip fragment handling
		/// without allocating.
		/// </summary>
		public HashSet<(string, string)> Fragments => this._fragments ?? (this._fragments = new HashSet<(string, string)>());

		/// <summary>
		/// Construct a new FluentUri with optionally declared path.
		/// </summary>
		/// <param name="pathElements">Declares endpoints to be repeated in order to the constructed uri.</param>
		public FluentUri(params string[] pathElements) { this._pathElements = pathElements ?? throw new ArgumentNullException(nameof(pathElements)); }
		public FluentUri() { this._pathElements = new string[0]; }

		public FluentUri AddParameter((string, string) item)
		{
			this.Add(item);
			return this;
		}

		public FluentUri AddParameter(string key, string value)
		{
			this.Add((key, value));
			return this;
		}

		public FluentUri AddFragment((string, string) item)
		{
			this.Fragments.Add(item);
			return this;
		}

		public FluentUri AddFragment(string key, string value)
		{
			this.Fragments.Add((key, value));
			return this;
		}
		#endregion

		/// <summary>
		/// Build the Uri that will be appended to the apiUri during Request building.
		/// </summary>
		/// <param name="optionalRoot"></param>
		/// <returns></returns>
		public Uri Build(Uri optionalRoot = null)
		{
			// The path elements are joined with "/" and not escaped. For example, ("a", "b c")
			// becomes the relative uri "a/b c".
			var containerUri = new Uri(string.Join("/", this._pathElements), UriKind.RelativeOrAbsolute);
			UriBuilder builder;
			if (optionalRoot is null)
			{
				builder = new UriBuilder(containerUri);
			}
			else
			{
				builder = new UriBuilder(optionalRoot);

				// The root's path is kept and the relative path appended to it. For example, root
				// /api/ with path v1/x gives /api/v1/x.
				builder.Path = containerUri.IsAbsoluteUri
					? builder.Path.TrimEnd('/') + '/' + optionalRoot.MakeRelativeUri(containerUri).ToString().TrimStart('/')
					: builder.Path.TrimEnd('/') + '/' + containerUri.ToString().TrimStart('/');
			}

			// Values are URL encoded before joining, so an & or = inside a value stays part of
			// that value.
			string[] queryParameters = this.Select(parameter => parameter.Item1 + '=' + Uri.EscapeDataString(parameter.Item2 ?? string.Empty))
				.ToArray();

			// UriBuilder.Query returns its value with a leading ?, and setting it keeps that ? in
			// the result.
			if (queryParameters.Any())
				builder.Query += string.Join("&", queryParameters);

			// Each pair is written with the tuple's own ToString format, for example (k, v).
			if (_fragments?.Any() == true)
				builder.Fragment += '#' + String.Join("&", this._fragments);

			return builder.Uri;
		}
	}
}
