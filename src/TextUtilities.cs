/*
 * Extension helpers that put text on a TextMesh with the configured font, optionally looking it up
 * as a localized key and word-wrapping it to a width. WrapText measures by assigning text to the
 * mesh and reading its renderer width. It therefore leaves the mesh holding the last measured
 * string, which SetText then overwrites with the final result.
 */
using UnityEngine;

public static class TextUtilities
{

    //
    // Sets the text on a TextMesh, applying the configured font and its material,
    // optionally localizing and wrapping it
    public static void SetText(this Transform element, string text, bool localized = false, float size = 0)
    {
        TextMesh textMesh = element.GetComponent<TextMesh>();
        textMesh.font = Config.GetThis().font();
        // The renderer takes the font's own material so the glyphs are drawn with that font's
        // texture.
        element.GetComponent<Renderer>().material = textMesh.font.material;
        if (localized)
        {
            // The incoming text is used as the lookup key here, not as the text to show.
            text = StringResources.GetThis().GetString(text, string.Empty);
        }
        if (size != 0)
        {
            text = WrapText(size, element.GetComponent<TextMesh>(), text);
        }
        textMesh.text = text;
    }

    //
    // Sets the text color
    public static void SetColor(this Transform element, Color color)
    {
        element.GetComponent<TextMesh>().color = color;
    }

    //
    // Wraps a text in a fixed width, dividing on words
    public static string WrapText(float size, TextMesh textMesh, string text)
    {
        text = text.Replace("\\n", "\n");
        string resultText = "";
        string reverseText = "";
        string joinText = " ";
        // Spaces and '@' both separate words, and rejoining with a space turns each '@' into a
        // space.
        string[] splitText = text.Split(new char[] {' ', '@'});
        textMesh.font = Config.GetThis().font();
        textMesh.transform.GetComponent<Renderer>().material = textMesh.font.material;

        // When no separator is found, wrapping works character by character and rejoins with
        // nothing, so a long unbroken string can still break.
        if (splitText.Length == 1)
        {
            char[] streamChars = System.Convert.ToString(text).ToCharArray();
            splitText = new string[streamChars.Length];
            for (int i = 0; i < streamChars.Length; i++)
            {
                splitText[i] = streamChars[i].ToString();
            }

            joinText = "";
        }

        textMesh.text = text;

        // If the text already fits in the given width, return it without changes
        float textSizeWidth = textMesh.GetComponent<Renderer>().bounds.size.x;
        if (textSizeWidth <= size)
        {
            return text;
        }

        foreach (string word in splitText)
        {
            resultText = resultText + word + joinText;
            textMesh.text = resultText;
            textSizeWidth = textMesh.GetComponent<Renderer>().bounds.size.x;

            // When adding this word reaches the width, the line is rebuilt from the previous text
            // with a break before the word. Example: if "aa bb " fits but "aa bb cc " does not,
            // the result is "aa bb \ncc ". Each word keeps its trailing separator.
            if (textSizeWidth >= size)
            {
                resultText = reverseText + "\n" + word + joinText;
            }

            reverseText = resultText;
        }

        return resultText;
    }
}
