/*
 * Reads the archive format: a fixed-size header followed by a run of items, each with its own
 * header and a GZip-compressed payload. ReadHeader scans the whole stream once, resolves each
 * item's stored type name to a non-public constructor taking ArchiveItemParams, builds the file
 * items, routes metadata items into the supplied metadata set, and records where each payload
 * starts. ReadItem later seeks back to that position, checks the payload's MD5 digest and
 * decompresses it into the item. Multi-byte integers are little-endian, and strings are
 * length-prefixed UTF-8, where a length of -1 means null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Renlerio.RegexLib.Common;
using ICSharpCode.SharpZipLib.GZip;

namespace Renlerio.Common.Archive
{
	internal class ArchiveReader : StreamReader
	{
		private readonly ArchiveFileHeader _header;
		private readonly MD5CryptoServiceProvider _md5;

		internal ArchiveReader(Stream baseStream, ArchiveFileHeader header) : base(baseStream)
		{
			this._header = header;
			this._md5 = new MD5CryptoServiceProvider();
		}

		public int Version
		{
			get { return this._header.Version; }
		}

		internal static ArchiveFileHeader ReadHeader(Stream stream, ref ArchiveFileMetadataSet metadata)
		{
			stream.Seek(0, SeekOrigin.Begin);
			// A stream too short to hold a full header yields null rather than an exception.
			if (stream.Position == stream.Length || stream.Length < ArchiveFileHeader.HeaderSize)
			{
				return null;
			}

			var compress = (ArchiveCompression)readByte(stream);
			int version = readLeInt32(stream);
			// The stored file count is read and discarded; instead, items are counted by scanning
			// to the end of the stream.
			readLeInt32(stream);
			Guid id = readGuid(stream);
			var flags = (ArchiveFileHeader.HeaderFlags)readLeInt16(stream);

			var fileItems = new List<ArchiveFileItem>();
			var itemTypes = new Dictionary<string, ConstructorInfo>();
			stream.Seek(ArchiveFileHeader.HeaderSize, SeekOrigin.Begin);
			int index = 0;
			while (stream.Position < stream.Length)
			{
				var ip = new ArchiveItemParams();
				ip.CompressedLen = readLeInt32(stream);
				ip.DecompressedLen = readLeInt32(stream);
				ip.SetCRC(readBytes(stream, 16));
				// The flags and the referenced item index are present only in version 2 and later;
				// older items default to no flags and no reference.
				if (version > 1)
				{
					ip.Flags = (ArchiveItemFlags)readLeInt16(stream);
					ip.RefItemIndex = readLeInt32(stream);
				}
				else
				{
					ip.Flags = ArchiveItemFlags.None;
					ip.RefItemIndex = -1;
				}
				// Bit 0 of the flags marks a metadata item.
				var isMetadata = (1 == ((short)ip.Flags & 1));
				ip.Descriptor = readString(stream);
				ip.FileName = readString(stream);
				ip.TypeName = readString(stream);
				ip.BytePos = stream.Position;
				// end of item header, at the item data position

				if (!itemTypes.ContainsKey(ip.TypeName))
				{
					var ctorArgs = new[] { typeof(ArchiveItemParams) };
					var itemType = getType(ip.TypeName);
					if (null == itemType)
					{
						// When the full stored name fails to load, the simple name captured by the
						// TYPENAME group is tried instead.
						var reTypeName = new RegExtractSimpleTypeName();
						var reMatch = reTypeName.Match(ip.TypeName);
						var simpleTypeName = reMatch.Success ? reMatch.Groups["TYPENAME"].Value : null;
						itemType = getType(simpleTypeName);
					}
					if (null == itemType)
						throw new TypeLoadException(string.Format("Unable to load type \"{0}\"", ip.TypeName));
					// The type must derive from ArchiveItemBase, be concrete, and have a
					// non-public instance constructor taking ArchiveItemParams.
					if (!typeof(ArchiveItemBase).IsAssignableFrom(itemType) || itemType.IsAbstract)
						throw new TypeLoadException(string.Format("Type \"{0}\" is not an archive item type", ip.TypeName));

					var ctor = itemType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic,
													   null, ctorArgs, null);
					if (null == ctor)
						throw new TypeLoadException(string.Format("Type \"{0}\" is not an archive item type", ip.TypeName));
					itemTypes.Add(ip.TypeName, ctor);
				}
				var ctorInvoker = itemTypes[ip.TypeName];
				var parameters = new object[] { ip };

				if (isMetadata)
				{
					var item = (ArchiveMetadataItemBase)ctorInvoker.Invoke(parameters);
					if (-1 == item.RefItemIndex)
					{
						metadata.AddMetadata(item);
					}
					else
					{
						// The reference is an index into the file items read so far, so a metadata
						// item must come after the file item it refers to.
						metadata.AddMetadata(fileItems[item.RefItemIndex], item);
					}
				}
				else
				{
					var item = (ArchiveFileItem)ctorInvoker.Invoke(parameters);
					// Only file items receive indexes, so metadata items don't use one up.
					item.Index = index++;
					item.Descriptor = ip.Descriptor;
					fileItems.Add(item);
				}

				// Skips over the payload so that the loop lands on the next item header; the
				// payload itself is read later by ReadItem.
				stream.Seek(ip.CompressedLen, SeekOrigin.Current);
			}

			var header = new ArchiveFileHeader(version, compress, id, fileItems, flags);
			return header;
		}

		private static Type getType(string typeName)
		{
			try
			{
				// Type.GetType with throwOnError false returns null for an unknown name, and load
				// failures are also turned into null so the caller can try the simple name.
				return Type.GetType(typeName, false);
			}
			catch (FileLoadException)
			{
				return null;
			}
			catch (TypeLoadException)
			{
				return null;
			}
		}

		internal ArchiveItemBase ReadItem(ArchiveItemBase item)
		{
			// Reads the whole compressed payload from the recorded position and checks its digest
			// before decompressing, so a mismatched payload is rejected before it reaches GZip.
			BaseStream.Seek(item.BytePos, SeekOrigin.Begin);
			// decompress
			var compressed = new byte[item.CompressedLen];
			BaseStream.Read(compressed, 0, item.CompressedLen);
			if (!compareCRC(item.GetCRC(), calcCRC(compressed)))
			{
				// throw CRC check exception
				string descriptor = item.FileName ?? item.Descriptor;
				throw new Exception(string.Format("CRC check failed for \"{0}\".", descriptor));
			}

			using (var stream = new MemoryStream(compressed))
			using (var gzipStream = new GZipInputStream(stream))
			using (var zipReader = new BinaryReader(gzipStream))
			{
				// The item reads its own data from the decompressing reader and is given the
				// decompressed length stored in its header.
				item.ReadFromStream(zipReader, item.DecompressedLen);
			}
			return item;
		}

		private byte[] calcCRC(byte[] data)
		{
			return _md5.ComputeHash(data);
		}

		/// <summary>
		/// Compares byte by byte; digests of different lengths never match.
		/// </summary>
		private static bool compareCRC(byte[] itemCRC, byte[] dataCRC)
		{
			if (itemCRC.Length != dataCRC.Length)
				return false;

			for (var i = 0; i < itemCRC.Length; ++i)
				if (itemCRC[i] != dataCRC[i])
					return false;

			return true;
		}

		private byte readByte()
		{
			return (byte)BaseStream.ReadByte();
		}

		private static byte readByte(Stream stream)
		{
			return (byte)stream.ReadByte();
		}

		private byte[] readBytes(int count)
		{
			var buffer = new byte[count];
			BaseStream.Read(buffer, 0, count);
			return buffer;
		}

		private static byte[] readBytes(Stream stream, int count)
		{
			var buffer = new byte[count];
			stream.Read(buffer, 0, count);
			return buffer;
		}

		private Guid readGuid()
		{
			byte[] guidBuffer = readBytes(16);
			return new Guid(guidBuffer);
		}

		private static Guid readGuid(Stream stream)
		{
			byte[] guidBuffer = readBytes(stream, 16);
			return new Guid(guidBuffer);
		}

		private short readLeInt16()
		{
			return (short)(readByte() | (readByte() << 8));
		}

		private static short readLeInt16(Stream stream)
		{
			return (short)(readByte(stream) | (readByte(stream) << 8));
		}

		private int readLeInt32()
		{
			// The low half is cast to ushort so that its sign does not spread into the high bits;
			// for example, bytes FF FF 00 00 give 65535, while FF FF FF FF give -1.
			return (ushort)readLeInt16() | ((ushort)readLeInt16() << 16);
		}

		private static int readLeInt32(Stream stream)
		{
			return (ushort)readLeInt16(stream) | ((ushort)readLeInt16(stream) << 16);
		}

		private string readString()
		{
			int stringLen = readLeInt32();
			// A length of -1 marks a null string, matching what the writer emits, and a length of
			// 0 gives an empty string.
			if (-1 == stringLen)
			{
				return null;
			}
			var buffer = new byte[stringLen];
			BaseStream.Read(buffer, 0, stringLen);
			return Encoding.UTF8.GetString(buffer);
		}

		private static string readString(Stream stream)
		{
			int stringLen = readLeInt32(stream);
			if (-1 == stringLen)
			{
				return null;
			}
			var buffer = new byte[stringLen];
			stream.Read(buffer, 0, stringLen);
			return Encoding.UTF8.GetString(buffer);
		}
	}
}
