/*
 * Converts a string-to-string dictionary to and from text made of {key=value} chunks. ToString
 * joins the pairs in enumeration order, and ParseParameters scans the text for brace pairs and
 * builds a new dictionary from them.
 */
using System;
using System.Collections.Generic;

public static class ParameterWork
{
    public static string ToString(Dictionary<string, string> parameters)
    {
        string result = string.Empty;
        foreach (KeyValuePair<string, string> p in parameters)
        {
            result += "{" + p.Key + "=" + p.Value + "}";
        }

        return result.TrimEnd();
    }

    public static Dictionary<string, string> ParseParameters(string input)
    {
        // Dictionary to hold the parsed key-value pairs
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        // Parse the input into chunks of the form {key=value}
        int startIndex = 0;
        while (startIndex < input.Length)
        {
            // Text outside braces is skipped, and parsing ends when no further '{' is found.
            int openBraceIndex = input.IndexOf('{', startIndex);
            if (openBraceIndex == -1)
            {
                break;
            }

            // Each chunk runs from the opening brace to the first '}' after it.
            int closeBraceIndex = input.IndexOf('}', openBraceIndex);
            if (closeBraceIndex == -1)
            {
                throw new ArgumentException("Invalid format - missing closing brace");
            }

            // Parse a chunk
            string p = input.Substring(openBraceIndex + 1, closeBraceIndex - openBraceIndex - 1);
            string[] keyValueParts = p.Split(new char[] { '=' });
            // For example, {a=b=c} or {a} throws here, so neither a key nor a value can contain
            // '='.
            if (keyValueParts.Length != 2)
            {
                throw new ArgumentException("Invalid chunk format - " + p);
            }

            // Add throws on a repeated key; for example, {x=1}{y=2} yields x→1 and y→2.
            parameters.Add(keyValueParts[0], keyValueParts[1]);

            // Advance the start index of the search for more chunks
            startIndex = closeBraceIndex + 1;
        }

        return parameters;
    }
}
