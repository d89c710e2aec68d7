using System.Collections.Generic;
using System.IO;

/// <summary>
/// Maps each source path to a writable copy in the temp folder, so files are examined without
/// touching the originals.
/// </summary>
public sealed class TempFileManager
{
	Dictionary<string, string> TempFiles;

	public TempFileManager()
	{
		TempFiles = new Dictionary<string, string>();
	}

	internal string CopyFileToTemp(string path)
	{
		// A path that was already copied reuses its copy, so later changes to the source are not
		// picked up until CleanUp.
		if (TempFiles.ContainsKey(path))
		{
			return TempFiles[path];
		}

		string basePath = AppPaths.GetTempFolder();
		string tempFilename = string.Format("{0}\\{1}", basePath, System.Guid.NewGuid().ToString());
		// Loops until it finds an unused GUID name, so File.Copy never fails because the target
		// exists.
		while (File.Exists(tempFilename))
		{
			tempFilename = string.Format("{0}\\{1}", basePath, System.Guid.NewGuid().ToString());
		}

		File.Copy(path, tempFilename);
		SetFileAttributes(tempFilename);

		TempFiles.Add(path, tempFilename);

		return tempFilename;
	}

	/// <summary>
	/// A recursive copy goes only one level deep: files in subfolders are copied, but their own
	/// subfolders are not. Directory copies are not cached.
	/// </summary>
	internal string CopyDirectoryToTemp(string path, bool isRecursive)
	{
		//Get unique temp path
		string basePath = AppPaths.GetTempFolder();
		string tempPath = string.Format("{0}\\{1}", basePath, System.Guid.NewGuid().ToString());
		while (Directory.Exists(tempPath))
		{
			tempPath = string.Format("{0}\\{1}", basePath, System.Guid.NewGuid().ToString());
		}
		Directory.CreateDirectory(tempPath);

		CopyFilesInto(path, tempPath);

		string tempFilename;
		if (isRecursive)
		{
			//Create folders
			foreach (string folder in Directory.GetDirectories(path))
			{
				string fileName = Path.GetFileName(folder);
				tempFilename = string.Format("{0}\\{1}", tempPath, fileName);
				Directory.CreateDirectory(tempFilename);
				CopyFilesInto(folder, tempFilename);
			}
		}

		return tempPath;
	}

	internal void CopyFilesInto(string path, string tempPath)
	{
		//Create files
		foreach (string file in Directory.GetFiles(path))
		{
			string fileName = Path.GetFileName(file);
			string tempFilename = string.Format("{0}\\{1}", tempPath, fileName);
			File.Copy(file, tempFilename);
			SetFileAttributes(tempFilename);
		}
	}

	/// <summary>
	/// Clears read-only on the copy so it can be opened for writing and deleted later. Failures are
	/// ignored.
	/// </summary>
	void SetFileAttributes(string path)
	{
		FileInfo file = new FileInfo(path);
		try
		{
			if (file.IsReadOnly)
			{
				file.IsReadOnly = false;
			}
		}
		catch
		{

		}
	}

	/// <summary>
	/// Deletes everything in the temp folder, including files this instance did not create. Locked
	/// files stay behind silently.
	/// </summary>
	internal void CleanUp()
	{
		// The mapping is reset first so no stale path points at a deleted copy.
		TempFiles = new Dictionary<string, string>();
		string path = AppPaths.GetTempFolder();
		DeleteFilesIn(path);

		//Delete folders
		foreach (string folder in Directory.GetDirectories(path))
		{
			DeleteFilesIn(folder);
			try
			{
				Directory.Delete(folder, true);
			}
			catch
			{

			}
		}
	}

	internal void DeleteFilesIn(string path)
	{
		foreach (string file in Directory.GetFiles(path))
		{
			try
			{
				File.Delete(file);
			}
			catch
			{

			}

		}
	}
}
