/// <summary>
/// Stand-in for the program's string table. The real one hides the program's own strings behind
/// numeric ids; this one decodes nothing and holds none of them, so every id gives an empty string.
/// </summary>
public static class StringTable
{
    public static string GetString(int id)
    {
        return string.Empty;
    }
}
