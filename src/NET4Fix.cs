public static class NET4Fix
{
    /// <summary>
    /// Takes a path string and returns its directory part.
    /// </summary>
    public static string GetDirectoryName(string s)
    {
        return null;
    }
}
