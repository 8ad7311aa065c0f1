/*
 * Loads built-in function signatures from an embedded text resource on first use of a lazily
 * created single instance, then answers two static queries: whether a name is known, and which
 * overload fits a set of observed argument types. The constructor pulls signatures from an
 * iterator that reads the resource line by line, drops text after '#' and skips blank lines. It
 * then groups the signatures under one key per name, keeping file order within each name. Matching
 * tries those overloads in that order and returns the first successful result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Renlerio.Core.Utility.Collections;

namespace Renlerio.MPC.Common.FormulaParsing.TypeChecking {
  internal sealed class FunctionTypeRegistry {
    private const string BuiltInFunctionTypesResourceName = "Renlerio.MPC.Common.Resources.BuiltInFunctionTypes.txt";

    private static FunctionTypeRegistry _instance;
    /// <summary>
    /// Created on first access, so the resource is read only when one of the static queries is
    /// first called.
    /// </summary>
    private static FunctionTypeRegistry Instance => _instance ?? (_instance = new FunctionTypeRegistry());

    public static bool FunctionExists(string functionName) { return Instance.functionExists(functionName); }
    public static SignatureMatchResult TrySignatureMatch(string functionName, IEnumerable<ObservedTypeInfo> actualArgTypes) {
      return Instance.trySignatureMatch(functionName, actualArgTypes);
    }

    private readonly CaseInsensitiveDictionary<List<FunctionSignature>> _signaturesByName = new CaseInsensitiveDictionary<List<FunctionSignature>>();

    private FunctionTypeRegistry() {
      IEnumerable<FunctionSignature> parsedSignatures = readSignaturesFromResource();
      foreach(FunctionSignature sig in parsedSignatures) {
        List<FunctionSignature> sigList;
        // Overloads sharing a name go into one list, in the order their lines appear in the
        // resource.
        if (!_signaturesByName.TryGetValue(sig.FunctionName, out sigList)) {
          sigList = new List<FunctionSignature>();
          _signaturesByName.Add(sig.FunctionName, sigList);
        }
        sigList.Add(sig);
      }
    }

    private bool functionExists(string functionName) { return _signaturesByName.ContainsKey(functionName); }

    private sealed class FunctionRegistryLineReader : IDisposable {
      private readonly StreamReader _reader;

      public FunctionRegistryLineReader(Stream stream) {
        _reader = new StreamReader(stream);
      }

      public bool IsEndOfStream => _reader.EndOfStream;

      public FunctionSignature ReadLine() {
        string line = _reader.ReadLine();
        line = stripCommentsAndTrim(line);
        // A line such as 'foo # note' becomes 'foo'; a line holding only a comment or whitespace
        // yields null, which the caller skips instead of parsing.
        return !string.IsNullOrWhiteSpace(line) ? new FunctionSignature(line) : null;
      }

      private string stripCommentsAndTrim(string line) {
        int commentPos = line.IndexOf('#');
        if (commentPos >= 0) line = line.Substring(0, commentPos);
        return line.Trim();
      }

      public void Dispose() {
        _reader.Dispose();
      }
    }

    /// <summary>
    /// Because this is an iterator, both streams stay open only while the constructor enumerates it
    /// and are disposed when enumeration ends.
    /// </summary>
    private IEnumerable<FunctionSignature> readSignaturesFromResource() {
      using (Stream resourceStream = GetType().Assembly.GetManifestResourceStream(BuiltInFunctionTypesResourceName)) {
        Debug.Assert(resourceStream != null, "stream is null getting: " + BuiltInFunctionTypesResourceName);

        using (var lineReader = new FunctionRegistryLineReader(resourceStream)) {
          while (!lineReader.IsEndOfStream) {
            FunctionSignature sig = lineReader.ReadLine();
            if (sig != null)
              yield return sig;
          }
        }
      }
    }

    private SignatureMatchResult trySignatureMatch(string functionName, IEnumerable<ObservedTypeInfo> actualArgTypes) {
      SignatureMatchResult result = null;

      List<FunctionSignature> sigs = _signaturesByName[functionName];
      if (sigs.Count > 0) {
        // for each function definition signature of a given name
        foreach (FunctionSignature sig in sigs) {
          // try to match it against the observed arguments
          result = sig.TryMatch(actualArgTypes);
          // Overloads are tried in file order, so the earliest fitting signature wins; if none
          // fits, result keeps the last signature's failed match.
          if (result.Success)
            break;
        }
      }

      // Reached only when the list is empty, in which case a plain failure is returned.
      if (result == null) result = new SignatureMatchResult() { Success = false };
      return result;
    }
  }
}
