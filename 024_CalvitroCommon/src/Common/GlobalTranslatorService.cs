namespace Calvitro
{
    /// <summary>
    /// Stand-in for the program's translator: its dictionaries are lost, so every text is
    /// returned as given.
    /// </summary>
    public static class GlobalTranslatorService
    {
        public static string Translate(this string text)
        {
            return text;
        }

        public static string Translate(string text, string context, string language)
        {
            return text;
        }
    }
}
