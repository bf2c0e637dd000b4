public static class NET4Fix
{
    /// <summary>
    /// Takes a path string and returns its directory part.
    /// </summary>
    public static string GetDirectoryName(string s)
    {
        // Either separator ends the directory part; a bare file name has none.
        int index = s.LastIndexOfAny(new[] { '/', '\\' });
        return index < 0 ? string.Empty : s.Substring(0, index);
    }
}
