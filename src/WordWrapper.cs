using Noesis;

public class WordWrapper
{
    // sets the text so that the text block wraps it
    public static void SetWrappedText(TextBlock textBlock, string text)
    {
        textBlock.SetTextWrapping(TextWrapping.Wrap);
        textBlock.SetText(text);
    }

    // true if every character is below U+0400
    public static bool IsStringUnicodeBelow0x400(string text)
    {
        foreach (char c in text)
        {
            if (c >= 0x400)
            {
                return false;
            }
        }
        return true;
    }
}
