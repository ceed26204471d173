/*
 * Turns CSV code-set text into "Name,code" lines. Each line is split on commas that lie outside
 * double quotes, and the header row and lines with fewer than two fields are skipped. Only codes
 * that start with the 13-character "sendir,1:1,1," prefix are kept. The function name is
 * normalized by AutoGen.NameGenerator.Generate and then renamed through the local mapping table
 * when a match exists.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;

    internal static class GCCodeSetConverter
    {
        /// <summary>
        /// Rebuilt on every GetCodeSetData call; keys are names after NameGenerator.Generate,
        /// values are the command names written out.
        /// </summary>
        private static Dictionary<string, string> GetCommandMappings()
        {
            var mapping = new Dictionary<string, string>
            {
                {"MenuMain", "Menu"},
                {"Exit", "Exit"},
                {"MuteToggle", "Mute"},
                {"CursorUp", "DirectionUp"},
                {"CursorLeft", "DirectionLeft"},
                {"CursorDown", "DirectionDown"},
                {"CursorRight", "DirectionRight"},
                {"CursorEnter", "Select"},
                {"PreviousChannel", "PrevChannel"},
                {"Reverse", "Rewind"},
                {"Forward", "FastForward"},
                {"OperationReverse", "Rewind"},
                {"OperationPlay", "Play"},
                {"OperationPause", "Pause"},
                {"OperationForward", "FastForward"},
                {"OperationPrevious", "SkipBackward"},
                {"OperationNext", "SkipForward"},
                {"OperationStop", "Stop"},
                {"FunctionRed", "Red"},
                {"FunctionGreen", "Green"},
                {"FunctionYellow", "Yellow"},
                {"FunctionBlue", "Blue"},
                {"Digit1", "Number1"},
                {"Digit2", "Number2"},
                {"Digit3", "Number3"},
                {"Digit4", "Number4"},
                {"Digit5", "Number5"},
                {"Digit6", "Number6"},
                {"Digit7", "Number7"},
                {"Digit8", "Number8"},
                {"Digit9", "Number9"},
                {"Digit0", "Number0"},
            };
            return mapping;
        }

        public static string GetCodeSetData(string value)
        {
            var commandMappings = GetCommandMappings();
            // Splits on a comma only when an even number of quotes follows it to the end of the
            // line, which means only outside quotes. For example, "Power","sendir,1:1,1,38000"
            // gives two fields.
            var regex = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
            var stringOutput = new StringBuilder();
            // Splitting on both CR and LF while dropping empty entries handles CRLF, LF and blank
            // lines alike.
            var lines = value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var splittedByComma = regex.Split(line);
                if (splittedByComma.Length >= 2)
                {
                    var functionName = splittedByComma[0].Trim('"');
                    // Skips blank names and the "function" header row.
                    if (!string.IsNullOrWhiteSpace(functionName) && functionName != "function")
                    {
                        var pronto = splittedByComma[1].Trim('"');
                        if (pronto.StartsWith("sendir,1:1,1,"))
                        {
                            functionName = AutoGen.NameGenerator.Generate(functionName);
                            if (commandMappings.ContainsKey(functionName))
                            {
                                functionName = commandMappings[functionName];
                            }
                            stringOutput.Append(functionName);
                            stringOutput.Append(',');
                            // Strips the 13-character prefix, so "sendir,1:1,1,38000,1,1,..." is
                            // written as "38000,1,1,...".
                            stringOutput.Append(pronto.Substring(13));
                            stringOutput.AppendLine();
                        }
                    }
                }
            }
            return stringOutput.ToString();
        }
    }
}
