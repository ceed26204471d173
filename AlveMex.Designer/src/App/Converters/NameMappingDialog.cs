/*
 * Turns the lines of text in the source editor into "name,value" lines. GenerateOutput splits the
 * editor text into lines and splits each line with a regular expression into a name and a value.
 * It drops lines that fail its filters and converts each remaining name through
 * DesignerExtensions.GenerateName. When the mapping check box is ticked, it then swaps the name
 * for its entry in the table built by CreateRenameMap. The OK and Cancel handlers only set
 * DialogResult, and neither calls GenerateOutput.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using AlveMex.App;

namespace App.Converters
{
    public sealed partial class NameMappingDialog : ToolWindowBase
    {
        public NameMappingDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new table on each call. The lookup happens after GenerateName, so keys are
        /// matched against converted names, not raw input. With indexer-style initializers, a
        /// repeated key would silently overwrite the earlier entry instead of throwing.
        /// </summary>
        private Dictionary<string, string> CreateRenameMap()
        {
            return new Dictionary<string, string>
            {
                [StringTable.GetString(1892166162)] = StringTable.GetString(1892166371),
                [StringTable.GetString(1892166392)] = StringTable.GetString(1892166392),
                [StringTable.GetString(1892166389)] = StringTable.GetString(1892166340),
                [StringTable.GetString(1892166353)] = StringTable.GetString(1892166306),
                [StringTable.GetString(1892166320)] = StringTable.GetString(1892166279),
                [StringTable.GetString(1892166507)] = StringTable.GetString(1892166522),
                [StringTable.GetString(1892166478)] = StringTable.GetString(1892166492),
                [StringTable.GetString(1892166439)] = StringTable.GetString(1892166453),
                [StringTable.GetString(1892166400)] = StringTable.GetString(1892166634),
                [StringTable.GetString(1892166648)] = StringTable.GetString(1892166602),
                [StringTable.GetString(1892166597)] = StringTable.GetString(1892166615),
                [StringTable.GetString(1892166565)] = StringTable.GetString(1892166602),
                [StringTable.GetString(1892166542)] = StringTable.GetString(1892160488),
                [StringTable.GetString(1892166546)] = StringTable.GetString(1892165733),
                [StringTable.GetString(1892165745)] = StringTable.GetString(1892166615),
                [StringTable.GetString(1892165722)] = StringTable.GetString(1892165666),
                [StringTable.GetString(1892165687)] = StringTable.GetString(1892165659),
                [StringTable.GetString(1892165865)] = StringTable.GetString(1892156862),
                [StringTable.GetString(1892165885)] = StringTable.GetString(1892165827),
                [StringTable.GetString(1892165849)] = StringTable.GetString(1892165805),
                [StringTable.GetString(1892165817)] = StringTable.GetString(1892165772),
                [StringTable.GetString(1892165791)] = StringTable.GetString(1892165996),
                [StringTable.GetString(1892166009)] = StringTable.GetString(1892166004),
                [StringTable.GetString(1892165958)] = StringTable.GetString(1892165969),
                [StringTable.GetString(1892165923)] = StringTable.GetString(1892165950),
                [StringTable.GetString(1892165896)] = StringTable.GetString(1892165915),
                [StringTable.GetString(1892165909)] = StringTable.GetString(1892166112),
                [StringTable.GetString(1892166130)] = StringTable.GetString(1892166093),
                [StringTable.GetString(1892166111)] = StringTable.GetString(1892166058),
                [StringTable.GetString(1892166052)] = StringTable.GetString(1892166071),
                [StringTable.GetString(1892166017)] = StringTable.GetString(1892166044),
                [StringTable.GetString(1892167278)] = StringTable.GetString(1892167289)
            };
        }

        /// <summary>
        /// Produces one output line per accepted input line. Empty editor text, or text where every
        /// line is filtered out, yields an empty string.
        /// </summary>
        public string GenerateOutput()
        {
            const bool on = true;

            Dictionary<string, string> renamePairs = CreateRenameMap();
            Regex regexPattern = new Regex(StringTable.GetString(1892167243));
            StringBuilder sb = new StringBuilder();
            // Splitting on both CR and LF with RemoveEmptyEntries keeps CRLF line endings and
            // blank lines from producing empty entries.
            string[] viewPatterns = SourceEditor.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string[] attrWithValue;

            foreach (string viewPattern in viewPatterns)
            {
                // Regex.Split returns the pieces around each match, so a line with no match comes
                // back as one piece and is skipped by the length check. Only the first two pieces
                // are used, and anything after a second match is dropped.
                attrWithValue = regexPattern.Split(viewPattern);
                if (attrWithValue.Length < 2)
                {
                    continue;
                }

                // Trim strips double quotes from both ends only; quotes inside the name stay.
                string attrName = attrWithValue[0].Trim('"');

                // A name that is blank after trimming, or equal to one specific string, produces
                // no output.
                if (string.IsNullOrWhiteSpace(attrName) || attrName == StringTable.GetString(1892167212))
                {
                    continue;
                }

                string value = attrWithValue[1].Trim('"');

                // The value must start with a given prefix, and other lines are skipped before any
                // name conversion.
                if (!value.StartsWith(StringTable.GetString(1892167229)))
                {
                    continue;
                }

                // The conversion runs before the mapping, so the rename table is looked up with
                // the converted name.
                attrName = DesignerExtensions.GenerateName(attrName);

                // IsChecked is compared with true, so a false or null state leaves the converted
                // name as it is. Names missing from the table also pass through unchanged.
                if (on == ApplyMappingCheckBox.IsChecked && renamePairs.ContainsKey(attrName))
                {
                    attrName = renamePairs[attrName];
                }

                sb.Append(attrName);
                sb.Append(',');

                // CollectionHelpers.AppendFrom writes the value part, given the trimmed value and
                // 13. AppendLine below then ends the line with the environment newline.
                CollectionHelpers.AppendFrom(sb, value, 13);

                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only marks the dialog as accepted; no output is produced here.
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Marks the dialog as cancelled without touching the editor text.
        /// </summary>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
