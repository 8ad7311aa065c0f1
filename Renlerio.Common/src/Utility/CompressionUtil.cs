/*
 * Compresses strings into BZip2 bytes, optionally as Base64, with the SevenZip compressor, and
 * turns them back into text. Decoding tries the SevenZip extractor first and falls back to
 * SharpZipLib's BZip2InputStream. The public methods catch every exception and report the outcome
 * as a CompressionResult or a bool with a null output. The _Deprecated pair is a separate
 * Windows-1252 format that text-re-encodes the compressed bytes, and its exceptions reach the
 * caller.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;

using ICSharpCode.SharpZipLib.BZip2;


namespace Renlerio.Common.Utility
{
  public static class CompressionUtil
  {
    /// <summary>
    /// UTF-16 stores each character in two bytes, and the length checks below compare byte and
    /// character counts against that.
    /// </summary>
    private const string DefaultEncodingStr = "UTF-16";
    public static Encoding DefaultEncoding { get { return Encoding.GetEncoding(DefaultEncodingStr); } }

    public static CompressionResult Compress(string input, out byte[] output)
    {
      return Compress(input, DefaultEncoding, out output);
    }
    public static CompressionResult Compress(string input, Encoding encoding, out byte[] output)
    {
      // Null or empty input gives Failure with a null output, not an empty buffer.
      if (String.IsNullOrEmpty(input))
      {
        output = null;
        return CompressionResult.Failure;
      }

      try
      {
        output = compressImpl(input, encoding);
        // Compares compressed bytes to input characters, which are 2 bytes each in UTF-16: for
        // 1000 characters (2000 bytes), 900 bytes is Compressed, while 1200 is Raw. Either way,
        // output holds the compressed data.
        return output.Length < input.Length ? CompressionResult.Compressed : CompressionResult.Raw;
      }
      catch (Exception)
      {
        output = null;
        return CompressionResult.Failure;
      }

    }

    public static CompressionResult CompressToBase64(string input, out string output)
    {
      return CompressToBase64(input, DefaultEncoding, out output);
    }


    public static CompressionResult CompressToBase64(string input, Encoding encoding, out string output)
    {
      if (String.IsNullOrEmpty(input))
      {
        output = null;
        return CompressionResult.Failure;
      }


      try
      {
        var buffer = compressImpl(input, encoding);
        output = Convert.ToBase64String(buffer);
        // The Base64 text, 4 characters per 3 bytes, is compared with the input's character count.
        return output.Length < input.Length ? CompressionResult.Compressed : CompressionResult.Raw;
      }
      catch (Exception e)
      {
        // The message lambda is only evaluated if the logger decides to write.
        Log.WriteDiagExceptionIf((int)SeverityLevel.Warning, e, () => "CompressionUtil.CompressToBase64 Failure");
        output = null;
        return CompressionResult.Failure;
      }
    }

    public static bool Decompress(byte[] input, out string output)
    {
      return Decompress(input, DefaultEncoding, out output);
    }


    public static bool Decompress(byte[] input, Encoding encoding, out string output)
    {
      if (input == null || input.Length == 0)
      {
        output = null;
        return false;
      }

      try
      {
        output = decompressImpl(input, encoding);
        return true;
      }
      catch (Exception)
      {
        output = null;
        return false;
      }
    }

    public static bool DecompressFromBase64(string input, out string output)
    {
      return DecompressFromBase64(input, DefaultEncoding, out output);
    }


    public static bool DecompressFromBase64(string input, Encoding encoding, out string output)
    {
      if (String.IsNullOrEmpty(input))
      {
        output = null;
        return false;
      }

      try
      {
        // Malformed Base64 throws FormatException, which is caught below and reported as false.
        var buffer = Convert.FromBase64String(input);
        output = decompressImpl(buffer, encoding);
        return true;
      }
      catch (Exception)
      {
        output = null;
        return false;
      }
    }
    /// <summary>
    /// Reverses Compress_Deprecated step by step: Base64 to bytes, UTF-8 to text, Windows-1252 back
    /// to the raw BZip2 bytes, then decompression.
    /// </summary>
    public static string Decompress_Deprecated(string input)
    {
      var unSanitizedInput = Encoding.UTF8.GetString(Convert.FromBase64String(input));
      var enc = Encoding.GetEncoding("Windows-1252");
      var inputBuffer = enc.GetBytes(unSanitizedInput);

      using (MemoryStream inputStream = new MemoryStream(inputBuffer, writable: false))
      {
        using (Stream bzip2 = new BZip2InputStream(inputStream))
        {
          using (var reader = new StreamReader(bzip2, enc))
          {
            return reader.ReadToEnd();
          }
        }
      }
    }

    public static string Compress_Deprecated(string input)
    {
      var enc = Encoding.GetEncoding("Windows-1252");
      var inputBuffer = enc.GetBytes(input);

      using (MemoryStream outputStream = new MemoryStream())
      {
        using (var bzip2 = new BZip2OutputStream(outputStream))
        {
          bzip2.Write(inputBuffer, 0, inputBuffer.Length);
          bzip2.Close();
          // The compressed bytes are read as Windows-1252 text and re-encoded as UTF-8 before
          // Base64, so Decompress_Deprecated has to undo both steps. Close comes first so the
          // final BZip2 block reaches the MemoryStream, and ToArray still works after the stream
          // is closed.
          var compressedBuffer = Encoding.UTF8.GetBytes(enc.GetString(outputStream.ToArray()));
          return Convert.ToBase64String(compressedBuffer);
        }
      }
    }

    private static byte[] compressImpl(string input, Encoding encoding)
    {
      if (encoding == null)
        encoding = DefaultEncoding;

      var buffer = encoding.GetBytes(input);
      using (var inputStream = new MemoryStream(buffer))
      using (var outputStream = new MemoryStream())
      {
        var compressor = new SevenZip.SevenZipCompressor();
        // BZip2 is also the format that the BZip2InputStream fallback in decompressImpl reads.
        compressor.ArchiveFormat = SevenZip.OutArchiveFormat.BZip2;
    
        compressor.CompressStream(inputStream, outputStream);
        return outputStream.ToArray();
      }
    }

    private static string decompressImpl(byte[] value, Encoding encoding)
    {
      if (encoding == null)
        encoding = DefaultEncoding;

      // Callers have already rejected null or empty input; this returns null rather than throwing.
      if (value == null || value.Length == 0)
        return null;

      var result = String.Empty;
      using (var inputStream = new MemoryStream(value, writable: false))
      {
        try
        {

          using (MemoryStream outStream = new MemoryStream())
          {
            var extractor = new SevenZip.SevenZipExtractor(inputStream);
            // Only the archive's first entry (index 0) is extracted, and the stream is rewound so
            // the reader starts at the beginning.
            extractor.ExtractFile(0, outStream);
            outStream.Position = 0;

            using (var reader = new StreamReader(outStream, encoding))
            {
              result = reader.ReadToEnd();
              return result;
            }

          }
        }
        catch
        {
          // Rewinds the input, which the failed extractor may have advanced, before retrying as a
          // plain BZip2 stream; an exception here reaches the public callers, which return false.
          inputStream.Position = 0;
          using (Stream bzip2 = new BZip2InputStream(inputStream))
          {
            using (var reader = new StreamReader(bzip2, encoding))
            {
              result = reader.ReadToEnd();
              return result;
            }
          }
        }
      }
    }
  }
}
