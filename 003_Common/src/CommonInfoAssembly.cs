namespace Common
{
    /// <summary>Version information the server shares with Common's code (set by NMServer at start).</summary>
    public static class CommonInfoAssembly
    {
        public static string VersionNMServerCommon { get; set; }
    }
}
