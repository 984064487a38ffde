namespace TelreVo.Common
{
    /// <summary>
    /// Values of the running program that the library reads; the program sets them where it starts.
    /// </summary>
    public static class ApplicationVariables
    {
        public static string ApplicationPath { get; set; }

        public static bool IsMultiClientMode { get; set; }
    }
}
