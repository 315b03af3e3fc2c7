namespace Checker_Plugin
{
    public static class ZahlInString
    {
        /// <summary>
        /// True as soon as any character is a digit; null or empty text gives false.
        /// </summary>
        public static bool IstZahlInText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            foreach (char c in text)
            {
                if (char.IsDigit(c))
                {
                    // Wenn eine Ziffer gefunden wird, kann die Schleife abgebrochen werden
                    return true;
                }
            }

            // Wenn keine Ziffern im Text gefunden wurden
            return false;
        }
    }
}
