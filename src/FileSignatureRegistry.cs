/*
 * Identifies a file type by its leading bytes. A lazily created shared instance loads signature
 * rows from an embedded CSV resource and converts each row's Hex text to bytes with
 * AppUtilities.HexToBytes. Rows whose Hex text matches a key in ImageTypeHash also get an
 * ImageType. Identify returns the first signature, in CSV order, whose bytes prefix the buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CsvHelper;
using DatabaseViewer.Core;

public sealed class FileSignatureRegistry
{
	static Dictionary<string, ImageType> ImageTypeHash = new Dictionary<string, ImageType>
	{
		{ "42-4D", ImageType.Bitmap },
		{ "47-49-46", ImageType.Gif },
		{ "89-50-4E", ImageType.Png },
		{ "FF-D8-FF", ImageType.Jpeg },
		{ "00-00-01", ImageType.Icon },
		{ "3c-73-76", ImageType.Svg },
	};

	private static FileSignatureRegistry _instance;
	private List<FileSignature> FileSignatures;

	public FileSignatureRegistry()
	{
		FileSignatures = LoadSignatures();
	}

	/// <summary>
	/// Created on the first call and reused afterward, so the CSV is read once per instance.
	/// </summary>
	public static FileSignatureRegistry Instance()
	{
		if (_instance == null)
		{
			_instance = new FileSignatureRegistry();
		}
		return _instance;
	}

	/// <summary>
	/// A null buffer or no match returns null. Signatures longer than the buffer are skipped, and
	/// when two signatures both match, the earlier CSV row wins.
	/// </summary>
	public FileSignature Identify(byte[] buff)
	{
		if (buff == null)
		{
			return null;
		}

		foreach (FileSignature signature in FileSignatures)
		{
			if (buff.Length < signature.Binary.Length)
			{
				continue;
			}

			if (buff.Take(signature.Binary.Length).SequenceEqual(signature.Binary))
			{
				return signature;
			}
		}

		return null;
	}

	private static List<FileSignature> LoadSignatures()
	{
		using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DatabaseViewer.ImageSignatures.csv"))
		using (var streamReader = new StreamReader(stream))
		using (var csv = new CsvReader(streamReader))
		{
			var signatures = csv.GetRecords<FileSignature>().ToList();

			foreach (var item in signatures)
			{
				item.Binary = AppUtilities.HexToBytes(item.Hex);

				// The CSV Hex column is matched against the dash-separated hex keys. Rows with no
				// match keep the default ImageType.
				if (ImageTypeHash.ContainsKey(item.Hex))
				{
					item.ImageType = ImageTypeHash[item.Hex];
				}
			}

			return signatures;
		}
	}
}
