using System.Collections.ObjectModel;
using ViewerWindows;

/// <summary>
/// The current browser state
/// </summary>
public sealed class BrowserState
{
    /// <summary>
    /// The collection is held by reference, so changes made by callers to the collection they
    /// passed in are seen here.
    /// </summary>
    private ObservableCollection<DatabaseFile> _files;
    /// <summary>
    /// The index is never checked against the size of the collection.
    /// </summary>
    private int _index;

    /// <summary>
    /// Initializes a new instance of the <see cref="BrowserState"/> class
    /// </summary>
    public BrowserState()
    {
        SetFiles(new ObservableCollection<DatabaseFile>());
    }

    /// <summary>
    /// Gets the database files
    /// </summary>
    public ObservableCollection<DatabaseFile> GetFiles()
    {
        return _files;
    }

    /// <summary>
    /// Sets the database files
    /// </summary>
    /// <param name="files">The files</param>
    public void SetFiles(ObservableCollection<DatabaseFile> files)
    {
        _files = files;
    }

    /// <summary>
    /// Gets the current index
    /// </summary>
    public int GetIndex()
    {
        return _index;
    }

    /// <summary>
    /// Sets the current index
    /// </summary>
    /// <param name="index">The index</param>
    public void SetIndex(int index)
    {
        _index = index;
    }
}
