/*
 * Writes the archive format that ArchiveReader parses. WriteArchiveHeader rewrites the fixed-size
 * header at the start of the stream. AppendItem first refreshes that header and then appends one
 * item: it serializes the item into memory, GZip-compresses it, stores the MD5 digest of the
 * compressed bytes, and writes the item header and payload at the end of the stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;

namespace Renlerio.Common.Archive
{
	internal sealed class ArchiveWriter : StreamWriter
	{
		private readonly ArchiveFileHeader _header;
		private readonly MD5CryptoServiceProvider _md5;

		internal ArchiveWriter(Stream baseStream, ArchiveFileHeader header) : base(baseStream)
		{
			this._header = header;
			this._md5 = new MD5CryptoServiceProvider();
		}

		public int Version
		{
			get { return this._header.Version; }
		}

		public void WriteArchiveHeader()
		{
			// The caller's position is saved so the header can be rewritten at any time without
			// losing the current write position.
			long savePos = BaseStream.Position;
			var headerBytes = new byte[ArchiveFileHeader.HeaderSize];
			BaseStream.Seek(0, SeekOrigin.Begin);
			// Zeroes the whole header region first, so any bytes past the written fields are zero
			// and a new stream is extended to the full header size.
			BaseStream.Write(headerBytes, 0, ArchiveFileHeader.HeaderSize);

			BaseStream.Seek(0, SeekOrigin.Begin);
			//Byte
			writeByte((byte)_header.Compression);
			//Int32
			writeLeInt32(_header.Version);
			//Int32
			writeLeInt32(_header.FileCount);
			//GUID
			writeGuid(_header.Identifier);
			//HeaderFlags
			writeLeInt16((short)_header.Flags);

			// A stream that was at position 0 is left just past the header, ready for the first
			// item; otherwise the saved position is restored.
			if (0 != savePos)
			{
				BaseStream.Position = savePos;
				return;
			}

			BaseStream.Position = ArchiveFileHeader.HeaderSize;
		}

		public void AppendItem(ArchiveItemBase item)
		{
			// The header fields, FileCount among them, are rewritten from the current header on
			// every append.
			WriteArchiveHeader();

			BaseStream.Seek(0, SeekOrigin.End);

			// create new uncompressed tempspace on heap for WriteToStream()
			byte[] buffer;
			int decompressedLen;
			using (var bufferStream = new MemoryStream())
			using (var zipWriter = new BinaryWriter(bufferStream))
			{
				item.WriteToStream(zipWriter);
				buffer = bufferStream.ToArray();
				decompressedLen = buffer.Length;
			}
			int compressedLen;
			using (var bufferStream = new MemoryStream())
			using (var zipStream = new GZipOutputStream(bufferStream))
			{
				zipStream.Write(buffer, 0, buffer.Length);
				// Finish writes out the GZip trailer before ToArray copies the bytes, so the
				// captured payload is complete.
				zipStream.Finish();

				buffer = bufferStream.ToArray();
				compressedLen = buffer.Length;
			}

			// The digest covers the compressed bytes, which is exactly what ReadItem checks before
			// decompressing.
			item.SetCRC(calcCRC(buffer));
			writeLeInt32(compressedLen);
			writeLeInt32(decompressedLen);
			writeBytes(item.GetCRC());
			// Flags and RefItemIndex are always written, and the reader parses these two fields
			// only when the header version is above 1.
			writeLeInt16((short)item.Flags);
			writeLeInt32(item.RefItemIndex);
			writeString(item.Descriptor);
			writeString(item.FileName);
			// The assembly-qualified name lets the reader load the item type and find its
			// constructor.
			writeString(item.GetType().AssemblyQualifiedName);

			// item data
			writeBytes(buffer);
		}

		private byte[] calcCRC(byte[] data)
		{
			return _md5.ComputeHash(data);
		}

		private void writeByte(byte value)
		{
			BaseStream.WriteByte(value);
		}

		private void writeGuid(Guid value)
		{
			writeBytes(value.ToByteArray());
		}

		private void writeLeInt16(short value)
		{
			BaseStream.WriteByte((byte)value);
			BaseStream.WriteByte((byte)(value >> 8));
		}

		private void writeLeInt32(int value)
		{
			// Writes the low 16 bits and then the high 16 bits, each low byte first, which gives
			// little-endian order.
			writeLeInt16((short)value);
			writeLeInt16((short)(value >> 16));
		}

		private void writeString(string value)
		{
			if (null == value)
			{
				writeLeInt32(-1);
				return;
			}

			var stringBuffer = Encoding.UTF8.GetBytes(value);
			writeLeInt32(stringBuffer.Length);
			writeBytes(stringBuffer);
		}

		private void writeBytes(byte[] buffer)
		{
			BaseStream.Write(buffer, 0, buffer.Length);
		}
	}
}
