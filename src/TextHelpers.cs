/// <summary>
/// Just a simple class for handling various text helpers
/// </summary>
public class TextHelpers
{
    /// <summary>
    /// Indices into LanguageTextController.Languages, in the order of the TitleNews bodies.
    /// </summary>
    public static class GameLanguage
    {
        public const int English = 0;
        public const int French = 1;
        public const int Italian = 2;
        public const int German = 3;
        public const int Spanish = 4;
    }

    /// <summary>
    /// Use data binding to convert an int to a comma separated string
    /// </summary>
    public static string CommaSeparatedNumber(int number)
    {
        // Always at least one digit, with group separators from the current culture, e.g. 1234567
        // gives "1,234,567" and 0 gives "0".
        return string.Format("{0:#,###0}", number);
    }

    /// <summary>
    /// Use data binding to convert string to localized text
    /// </summary>
    public static string LocalizedText(string input)
    {
        // Needs LanguageTextController.Instance to exist before this is called.
        return LanguageTextController.Instance.Text(input);
    }
}
