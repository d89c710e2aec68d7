/*
 * Static helpers for the viewer. They turn stored image bytes into frozen WPF BitmapImages,
 * convert delimited hex text to bytes, show exceptions in MessageDialog, check a remotely
 * published version number and write a schema manifest as JSON. SVG input is parsed, rendered to a
 * GDI bitmap and re-encoded as PNG, then decoded with the same settings as raster input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using DatabaseViewer;
using DatabaseViewer.Core;
using Newtonsoft.Json;
using ViewerWindows;

public sealed class AppUtilities
{
	public AppUtilities()
	{

	}

	public static string AppTitle = "SQLite Examiner";

	public static Version AppVersion = Assembly.GetExecutingAssembly().GetName().Version;

	public static BitmapImage LoadImage(byte[] bytes, bool isSVG, bool isThumbnail)
	{
		if (isSVG)
		{
			return ParseSVG(bytes, isThumbnail);
		}

		// With CacheOption OnLoad, EndInit reads the whole stream, so the image stays intact when
		// the using block disposes the stream. Freezing then lets other threads use it. Thumbnails
		// decode at 500 px wide, and the height is scaled to keep the aspect ratio.
		MemoryStream stream = new MemoryStream(bytes);
		using (stream)
		{
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;

			if (isThumbnail)
			{
				image.DecodePixelWidth = 500;
			}
			image.StreamSource = stream;
			image.EndInit();

			if (image.CanFreeze)
			{
				image.Freeze();
			}

			return image;
		}
	}

	static BitmapImage ParseSVG(byte[] bytes, bool isThumbnail)
	{
		var doc = new XmlDocument();
		var svgStream = new MemoryStream(bytes);
		using (svgStream)
		{
			var reader = new XmlTextReader(svgStream);
			// The DOCTYPE is skipped rather than processed, so SVG files that declare one still
			// load.
			reader.DtdProcessing = DtdProcessing.Ignore;
			doc.Load(reader);
		}

		var svg = Svg.SvgDocument.Open(doc);
		var bitmap = svg.Draw();

		MemoryStream pngStream = new MemoryStream();
		using (pngStream)
		{
			bitmap.Save(pngStream, System.Drawing.Imaging.ImageFormat.Png);
			bitmap.Dispose();
			// Rewinds so BitmapImage decodes the PNG from its first byte. The GDI bitmap is
			// already disposed because only the encoded copy is needed.
			pngStream.Position = 0;

			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			if (isThumbnail)
			{
				image.DecodePixelWidth = 500;
			}
			image.StreamSource = pngStream;
			image.EndInit();

			if (image.CanFreeze)
			{
				image.Freeze();
			}

			return image;
		}
	}

	/// <summary>
	/// Removes every delimiter, then reads each two-character pair as one base-16 byte. With a
	/// delimiter of "-", "89-50-4E" becomes "89504E" and then {0x89, 0x50, 0x4E}. Non-hex
	/// characters throw FormatException, and an odd length throws when the last Substring runs past
	/// the end.
	/// </summary>
	public static byte[] HexToBytes(string hexString)
	{
		hexString = hexString.Replace(Globals.HexByteDelimiter, string.Empty);
		int numberChars = hexString.Length;
		byte[] bytes = new byte[numberChars / 2];
		for (int i = 0; i < numberChars; i += 2)
		{
			bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
		}
		return bytes;
	}

	public static void LogException(Exception e)
	{
		LogExceptionWithMessage("An error was encountered", e);
	}

	public static void LogExceptionWithMessage(string message, Exception e)
	{
		// Reduces the exception chain to its root cause; that message and stack trace are shown
		// under the given heading.
		e = e.GetBaseException();

		string notes = e.Message;
		string stackTrace = e.StackTrace;
		if (e.InnerException != null)
		{
			notes = notes + Environment.NewLine + e.InnerException.Message;
			stackTrace = stackTrace + Environment.NewLine + e.InnerException.StackTrace;
		}

		string completeMessage = notes + Environment.NewLine + stackTrace;
		MessageDialog.ShowMessage(message, "Error:", completeMessage);
	}

	public static void CheckForUpdates(bool silent)
	{
		string url = @"https://f001.backblazeb2.com/file/JalvoNix/Versions/SQLite-Examiner-Version.xml";

		try
		{
			var doc = new XmlDocument();
			var request = System.Net.WebRequest.Create(url);
			using (var reply = request.GetResponse())
			{
				using (var stream = reply.GetResponseStream())
				{
					doc.Load(stream);
					stream.Close();
				}
			}

			var nodes = doc.GetElementsByTagName("Versions");

			int major = int.Parse(nodes[0].Attributes.GetNamedItem("Major").Value);
			int minor = int.Parse(nodes[0].Attributes.GetNamedItem("Minor").Value);
			int update = int.Parse(nodes[0].Attributes.GetNamedItem("Update").Value);
			var serverVersion = new Version(major, minor, update, 0);
			int serverOldResult = Assembly.GetExecutingAssembly().GetName().Version.CompareTo(serverVersion);

			// The new-version prompt appears even when silent is true; silent only suppresses the
			// up-to-date notice and the error dialog.
			if (serverOldResult < 0 && MessageBox.Show("There is a new version of " + AppTitle + " available. This version adds support for new SQLite Versions.\r\rWould you like to download it now?", AppTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				Process.Start("https://zaltenix.com/");
			}

			if (serverOldResult >= 0 && !silent)
			{
				MessageBox.Show("Your version of " + AppTitle + " is up to date. Thank you for using " + AppTitle + "!", AppTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
		catch (Exception ex)
		{
			if (!silent)
			{
				LogExceptionWithMessage("Error Accessing Version Website", ex);
			}
		}
	}

	/// <summary>
	/// Builds one descriptor per database in list order, with tables and columns sorted by name and
	/// each column's type taken from Alias. Any existing file at filename is overwritten.
	/// </summary>
	public static void ExportSchemaToJson(System.Collections.Generic.List<DatabaseFile> databases, string filename)
	{
		var schema = new DatabaseManifest();
		schema.Databases = new System.Collections.Generic.List<DatabaseManifest.DatabaseDescriptor>();
		foreach (var database in databases)
		{
			var dDatabase = new DatabaseManifest.DatabaseDescriptor
			{
				Filename = database.Filename
			};
			dDatabase.Tables = new System.Collections.Generic.List<DatabaseManifest.TableDescriptor>();
			schema.Databases.Add(dDatabase);

			foreach (var table in database.Schema.Tables.OrderBy(x => x.Name))
			{
				var dTable = new DatabaseManifest.TableDescriptor
				{
					Name = table.Name,
				};
				dTable.Columns = new System.Collections.Generic.List<DatabaseManifest.ColumnDescriptor>();
				dDatabase.Tables.Add(dTable);
				foreach (var column in table.Columns.OrderBy(x => x.Name))
				{
					var dColumn = new DatabaseManifest.ColumnDescriptor
					{
						Name = column.Name,
						DataType = column.Alias,
					};
					dTable.Columns.Add(dColumn);
				}
			}

		}

		System.IO.File.WriteAllText(filename, JsonConvert.SerializeObject(schema, Newtonsoft.Json.Formatting.Indented));
	}
}
