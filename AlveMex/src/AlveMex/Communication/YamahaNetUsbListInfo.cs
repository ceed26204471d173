/*
 * Reads a Yamaha List_Info XML menu into flat strings: the menu layer, name and status, the text
 * and attribute of eight lines, and paging derived from the cursor. LoadData pulls every value by
 * XPath, then passes the raw Max_Line and Current_Line text to two paging helpers. Both helpers
 * use GetPageNumberFromLine to turn a line number into a page number, with eight lines per page.
 * Results stay strings, and cursor text that does not parse as an int becomes an empty string
 * rather than an error.
 */
using System.Xml.XPath;

namespace AlveMex.Communication
{
    internal class YamahaNetUsbListInfo
    {
        public string net_audio_menu_layer { get; private set; }
        public string net_audio_menu_line_1_text { get; private set; }
        public string net_audio_menu_line_1_type { get; private set; }
        public string net_audio_menu_line_2_text { get; private set; }
        public string net_audio_menu_line_2_type { get; private set; }
        public string net_audio_menu_line_3_text { get; private set; }
        public string net_audio_menu_line_3_type { get; private set; }
        public string net_audio_menu_line_4_text { get; private set; }
        public string net_audio_menu_line_4_type { get; private set; }
        public string net_audio_menu_line_5_text { get; private set; }
        public string net_audio_menu_line_5_type { get; private set; }
        public string net_audio_menu_line_6_text { get; private set; }
        public string net_audio_menu_line_6_type { get; private set; }
        public string net_audio_menu_line_7_text { get; private set; }
        public string net_audio_menu_line_7_type { get; private set; }
        public string net_audio_menu_line_8_text { get; private set; }
        public string net_audio_menu_line_8_type { get; private set; }
        /// <summary>
        /// Holds the page count computed from Max_Line, the same value as
        /// net_audio_menu_page_count.
        /// </summary>
        public string net_audio_menu_line_count { get; private set; }
        /// <summary>
        /// Holds the page number of the cursor line, the same value as net_audio_menu_page_number.
        /// </summary>
        public string net_audio_menu_line_index { get; private set; }
        public string net_audio_menu_line_select { get; private set; }
        public string net_audio_menu_name { get; private set; }
        public string net_audio_menu_page_count { get; private set; }
        public string net_audio_menu_page_number { get; private set; }
        public string net_audio_menu_status { get; private set; }

        public void LoadData(XPathNavigator navigator)
        {
            this.net_audio_menu_layer = navigator.SelectValue("//List_Info/Menu_Layer/text()");
            this.net_audio_menu_line_1_text = navigator.SelectValue("//List_Info/Current_List/Line_1/Txt/text()");
            this.net_audio_menu_line_1_type = navigator.SelectValue("//List_Info/Current_List/Line_1/Attribute/text()");
            this.net_audio_menu_line_2_text = navigator.SelectValue("//List_Info/Current_List/Line_2/Txt/text()");
            this.net_audio_menu_line_2_type = navigator.SelectValue("//List_Info/Current_List/Line_2/Attribute/text()");
            this.net_audio_menu_line_3_text = navigator.SelectValue("//List_Info/Current_List/Line_3/Txt/text()");
            this.net_audio_menu_line_3_type = navigator.SelectValue("//List_Info/Current_List/Line_3/Attribute/text()");
            this.net_audio_menu_line_4_text = navigator.SelectValue("//List_Info/Current_List/Line_4/Txt/text()");
            this.net_audio_menu_line_4_type = navigator.SelectValue("//List_Info/Current_List/Line_4/Attribute/text()");
            this.net_audio_menu_line_5_text = navigator.SelectValue("//List_Info/Current_List/Line_5/Txt/text()");
            this.net_audio_menu_line_5_type = navigator.SelectValue("//List_Info/Current_List/Line_5/Attribute/text()");
            this.net_audio_menu_line_6_text = navigator.SelectValue("//List_Info/Current_List/Line_6/Txt/text()");
            this.net_audio_menu_line_6_type = navigator.SelectValue("//List_Info/Current_List/Line_6/Attribute/text()");
            this.net_audio_menu_line_7_text = navigator.SelectValue("//List_Info/Current_List/Line_7/Txt/text()");
            this.net_audio_menu_line_7_type = navigator.SelectValue("//List_Info/Current_List/Line_7/Attribute/text()");
            this.net_audio_menu_line_8_text = navigator.SelectValue("//List_Info/Current_List/Line_8/Txt/text()");
            this.net_audio_menu_line_8_type = navigator.SelectValue("//List_Info/Current_List/Line_8/Attribute/text()");
            this.net_audio_menu_name = navigator.SelectValue("//List_Info/Menu_Name/text()");
            this.net_audio_menu_status = navigator.SelectValue("//List_Info/Menu_Status/text()");
            // The raw cursor values are kept local; only the paging derived from them is stored.
            var navigatorMaxLine = navigator.SelectValue("//List_Info/Cursor_Position/Max_Line/text()");
            var navigatorLine = navigator.SelectValue("//List_Info/Cursor_Position/Current_Line/text()");

            // Both the line pair and the page pair receive page-based values, so the line
            // properties mirror the page properties.
            this.net_audio_menu_line_count = NetAudioMenuPageCount(navigatorMaxLine);
            this.net_audio_menu_line_index = NetAudioMenuPageNumber(navigatorMaxLine, navigatorLine);
            this.net_audio_menu_page_count = this.net_audio_menu_line_count;
            this.net_audio_menu_page_number = this.net_audio_menu_line_index;
        }

        /// <summary>
        /// Returns how many eight-line pages Max_Line needs, so "17" gives "3" and "0" gives "0";
        /// text that does not parse as an int gives an empty string.
        /// </summary>
        internal string NetAudioMenuPageCount(string maxLineStr)
        {
            if (int.TryParse(maxLineStr, out var maxLine)) {
                return GetPageNumberFromLine(maxLine).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The current line is parsed first, so an unparseable cursor gives an empty string even
        /// when Max_Line is valid. Once the cursor parses, a Max_Line of exactly "0" forces "0".
        /// This is a plain string compare, so "00" does not match.
        /// </summary>
        internal string NetAudioMenuPageNumber(string maxLineStr, string currentLineStr)
        {
            if (int.TryParse(currentLineStr, out var currentLine)) {
                var pageNumber = GetPageNumberFromLine(currentLine);
                if (maxLineStr == "0") {
                    return "0";
                } else {
                    return pageNumber.ToString();
                }
            }
            return string.Empty;
        }

        private int GetPageNumberFromLine(int line)
        {
            // The page size matches the eight Line_N entries read in LoadData.
            var LineCount = 8;
            var mod = (double)line % (double)LineCount;
            var div = line / LineCount;
            if (mod > 0.0) {
                return div + 1;
            }
            return div;
        }
    }
}
