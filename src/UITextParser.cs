/*
 * Removes inline tags from a string and reports, per keyword, the character ranges each tag pair
 * enclosed; Color with a hex value is the only keyword. Parse runs ParseText on one shared
 * instance whose state ParseInit resets. ParseText scans a copy with spaces, CR and LF removed and
 * hands each '<' to CheckOpenKeyword or CheckCloseKeyword. Through OpenEvent and CloseEvent these
 * reach ColorOpen and ColorClose by reflection. Tags are cut from both strings, while the original
 * keeps its whitespace.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class UITextParser
{
    private static UITextParser textParser = new UITextParser();
    private bool isParseError = false;
    private Dictionary<string, object> attributeData = new Dictionary<string, object>();
    /// <summary>
    /// Open tags waiting for a close: the keyword holds start positions and keyword + "Value" holds
    /// the parsed values. Both act as stacks, so nested tags close innermost first, and any entry
    /// left after the scan fails the parse.
    /// </summary>
    private Dictionary<string, List<object>> attributeDataStacks = new Dictionary<string, List<object>>();

    /// <summary>
    /// Each keyword needs private instance methods named keyword + "Open" and keyword + "Close",
    /// because they are looked up by name.
    /// </summary>
    private String[] Keywords = new String[] {
        "Color",
    };

    /// <summary>
    /// Any exception, such as a FormatException from a non-hex color digit, is logged and gives
    /// false, with the input text unchanged and an empty attribute map.
    /// </summary>
    static public bool Parse(String originalText, out String parseText, out Dictionary<String, object> attribute)
    {
        try {
            return textParser.ParseText(originalText, out parseText, out attribute);
        } catch (Exception e) {
            Debug.LogWarning(e);
        }

        attribute = new Dictionary<String, object>();
        parseText = originalText;
        return false;
    }

    private bool ParseText(String originalText, out String parseText, out Dictionary<String, object> attribute)
    {
        ParseInit();

        attribute = new Dictionary<String, object>();
        parseText = originalText;

        // Also reused below to hold a tag's length. Here originalTextPosition[i] counts the
        // spaces, CR and LF before the i-th non-whitespace character, so that character sits at
        // originalText index i + originalTextPosition[i].
        Int32 whiteSpaceCount = 0;
        String tempText = originalText;
        List<Int32> originalTextPosition = new List<Int32>();

        for (Int32 index = 0; index < originalText.Length; index++) {
            if (originalText[index] == ' ' || originalText[index] == '\n' || originalText[index] == '\r') {
                whiteSpaceCount++;
            } else {
                originalTextPosition.Add(whiteSpaceCount);
            }
        }

        tempText = tempText.Replace(" ", String.Empty);
        tempText = tempText.Replace("\r", String.Empty);
        tempText = tempText.Replace("\n", String.Empty);

        // Stops one short of the end because index + 1 is read. A '<' that starts no known tag
        // stays as literal text.
        for (Int32 index = 0; index < tempText.Length - 1; index++) {
            if (tempText[index] != '<') {
                continue;
            }

            whiteSpaceCount = 0;
            if (tempText[index + 1] == '/' && index != 0) {
                whiteSpaceCount = textParser.CheckCloseKeyword(index, tempText);
            } else {
                whiteSpaceCount = textParser.CheckOpenKeyword(index, tempText);
            }

            // On success the tag is cut from both strings. Example: "a <Color=#FF0000>b</Color>"
            // gives the working text "a<Color=#FF0000>b</Color>". The 15-character open tag at
            // working index 1 is removed from original index 1 + 1 = 2, leaving "a b</Color>". The
            // close tag is then found at working index 2, which leaves "a b" and one Color range
            // from 1 to 1.
            if (whiteSpaceCount != 0 && !isParseError) {
                tempText = tempText.Remove(index, whiteSpaceCount);
                // Whitespace inside the tag, as in "<Color = #FF0000>", is the difference between
                // the counts at the tag's last and first characters. It is removed from the
                // original too and taken off every later count.
                Int32 innerSpaceCount = originalTextPosition[index + whiteSpaceCount - 1] - originalTextPosition[index];
                originalText = originalText.Remove(index + originalTextPosition[index], whiteSpaceCount + innerSpaceCount);
                originalTextPosition.RemoveRange(index, whiteSpaceCount);
                for (Int32 i = index; i < originalTextPosition.Count; i++) {
                    originalTextPosition[i] -= innerSpaceCount;
                }
                // Revisits the same index, which now holds whatever followed the removed tag, such
                // as another tag.
                index--;
            } else if (isParseError) {
                return false;
            }
        }

        // A tag that was opened and never closed fails the parse, and parseText keeps the
        // unmodified input.
        foreach (List<object> dataStack in attributeDataStacks.Values) {
            if (dataStack.Count != 0) {
                return false;
            }
        }

        foreach (KeyValuePair<string, object> pair in attributeData) {
            attribute.Add(pair.Key, pair.Value);
        }

        parseText = originalText;
        return true;
    }

    private void ParseInit()
    {
        isParseError = false;
        attributeDataStacks.Clear();
        attributeData.Clear();
    }

    /// <summary>
    /// Matches "&lt;" + keyword at index without regard to case, then collects characters through
    /// the first '&gt;'. Returns the tag's length in the working text, e.g. 15 for
    /// "&lt;Color=#FF0000&gt;". Returns 0 when no keyword matches, no '&gt;' follows or no handler
    /// exists.
    /// </summary>
    private int CheckOpenKeyword(int index, String text)
    {
        foreach (String keyword in Keywords)
        {
            String openKeyword = "<" + keyword;

            if (text.Length < index + openKeyword.Length) {
                continue;
            }

            if (text.Substring(index, openKeyword.Length).Equals(openKeyword, StringComparison.OrdinalIgnoreCase)) {
                var contents = new StringBuilder();

                for (int i = index + openKeyword.Length; i < text.Length; i++) {
                    contents.Append(text[i]);

                    if (text[i] == '>') {
                        break;
                    }
                }

                if (contents[contents.Length - 1] != '>') {
                    return 0;
                }

                openKeyword += contents;

                if (OpenEvent(index, keyword, openKeyword)) {
                    return openKeyword.Length;
                } else {
                    return 0;
                }
            }
        }

        return 0;
    }

    private int CheckCloseKeyword(int index, String text)
    {
        foreach (String keyword in Keywords) {
            String closeKeyword = "</" + keyword + ">";

            if (text.Length < index + closeKeyword.Length) {
                continue;
            }

            if (text.Substring(index, closeKeyword.Length).Equals(closeKeyword, StringComparison.OrdinalIgnoreCase)) {
                if (CloseEvent(index, keyword, closeKeyword)) {
                    return closeKeyword.Length;
                } else {
                    return 0;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Cuts the tag down to what lies between the keyword and the final '&gt;', e.g. "=#FF0000",
    /// creates both stacks on first use and lets the handler push onto them. Returns true even if
    /// the handler sets the error flag.
    /// </summary>
    private bool OpenEvent(int position, string keyword, string contents)
    {
        System.Reflection.MethodInfo method = GetType().GetMethod(keyword + "Open", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (method == null) {
            Debug.LogWarning("Not Found " + keyword + "Open Method");
            return false;
        }

        contents = contents.Remove(0, ("<" + keyword).Length);
        contents = contents.Remove(contents.Length - 1, 1);

        if (!attributeDataStacks.ContainsKey(keyword)) {
            attributeDataStacks[keyword] = new List<object>();
        }
        if (!attributeDataStacks.ContainsKey(keyword + "Value")) {
            attributeDataStacks[keyword + "Value"] = new List<object>();
        }

        method.Invoke(this, new object[] { position, keyword, contents, attributeDataStacks[keyword], attributeDataStacks[keyword + "Value"] });
        return true;
    }

    /// <summary>
    /// A close tag with either stack empty has no matching open tag, so the parse is marked failed
    /// before the handler runs.
    /// </summary>
    private bool CloseEvent(int position, string keyword, string contents)
    {
        System.Reflection.MethodInfo method = GetType().GetMethod(keyword + "Close", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (method == null) {
            Debug.LogWarning("Not Found " + keyword + "Close Method");
            return false;
        }

        if (!attributeDataStacks.ContainsKey(keyword + "Value") || attributeDataStacks[keyword + "Value"].Count == 0) {
            isParseError = true;
            return false;
        } else if (!attributeDataStacks.ContainsKey(keyword) || attributeDataStacks[keyword].Count == 0) {
            isParseError = true;
            return false;
        }

        method.Invoke(this, new object[] { position, keyword, attributeDataStacks[keyword], attributeDataStacks[keyword + "Value"] });
        return true;
    }

    /// <summary>
    /// Accepts "=#RRGGBB" or "=#RRGGBBAA", and alpha stays 1 when only six digits are given.
    /// Example: "=#80FF0040" gives r = 128/255 ≈ 0.502, g = 1, b = 0, a = 64/255 ≈ 0.251. A missing
    /// '=' or '#' or a wrong length sets the error flag and pushes nothing.
    /// </summary>
    private void ColorOpen(int position, string keyword, string contents, List<object> positionStack, List<object> valueStack)
    {
        if (contents[0] != '=') {
            isParseError = true;
            return;
        }

        contents = contents.Remove(0, 1);

        if (contents[0] == '#') {
            if (contents.Length == 7 || contents.Length == 9) {
                contents = contents.Remove(0, 1);

                Color buffer = new Color(1, 1 , 1, 1);
                buffer.r = Convert.ToInt32(contents.Substring(0, 2), 16) / 255f;
                buffer.g = Convert.ToInt32(contents.Substring(2, 2), 16) / 255f;
                buffer.b = Convert.ToInt32(contents.Substring(4, 2), 16) / 255f;

                if (contents.Length == 8) {
                    buffer.a = Convert.ToInt32(contents.Substring(6, 2), 16) / 255f;
                }

                positionStack.Add(position);
                valueStack.Add(buffer);
                return;
            }
        }

        isParseError = true;
        return;
    }

    /// <summary>
    /// Pops the most recent open Color and records a range from its start to position - 1, the last
    /// working-text index before the closing tag. The result list is created the first time a Color
    /// tag closes.
    /// </summary>
    private void ColorClose(int position, string keyword, List<object> positionStack, List<object> valueStack)
    {
        if (!attributeData.ContainsKey(keyword)) {
            attributeData[keyword] = new List<UITextAttribute<Color>>();
        }

        int start = (int)positionStack[positionStack.Count - 1];
        Color color = (Color)valueStack[valueStack.Count - 1];

        positionStack.RemoveAt(positionStack.Count - 1);
        valueStack.RemoveAt(valueStack.Count - 1);

        ((List<UITextAttribute<Color>>)attributeData[keyword]).Add(new UITextAttribute<Color>(start, position - 1, color));
    }
}
