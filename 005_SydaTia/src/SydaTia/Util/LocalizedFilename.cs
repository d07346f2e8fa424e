namespace SydaTia
{
    /// <summary>Path as the user sees it; the folders of this system carry no localized display names, so the path is shown as it is.</summary>
    public static class LocalizedFilename
    {
        public static string Get(string path)
        {
            // Null becomes empty, so callers can show or concatenate the result without a check.
            return path ?? string.Empty;
        }
    }
}
