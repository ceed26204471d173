/*
 * Holds one page of a network/USB menu listing read from JSON. It stores menu position fields plus
 * text, attribute and thumbnail for eight list slots taken from list_info[0] through list_info[7].
 * LoadData sets the raw fields first and then computes page number and page count from index and
 * max_line. The two converters therefore depend on those fields already being set. Pages are a
 * fixed eight lines long.
 */
using Newtonsoft.Json.Linq;
using System;

namespace AlveMex.Communication
{
    class MusicCastNetUsbListInfo
    {
        /// <summary>
        /// Raw menu depth string, copied unchanged from menu_layer.
        /// </summary>
        public string netusb_menu_layer { get; private set; }

        /// <summary>
        /// Total number of entries in the list; page count and the page-number clamp are computed
        /// from it.
        /// </summary>
        public string netusb_menu_max_line { get; private set; }

        /// <summary>
        /// Treated as a zero-based entry position: PageNumberConverter adds one before turning it
        /// into a page.
        /// </summary>
        public string netusb_menu_index { get; private set; }

        public string netusb_menu_playing_index { get; private set; }

        public string netusb_menu_name { get; private set; }

        /// <summary>
        /// Computed in LoadData rather than read from JSON; empty when index or max_line does not
        /// parse.
        /// </summary>
        public string netusb_menu_page_number { get; private set; }

        /// <summary>
        /// Computed in LoadData from max_line; empty when max_line does not parse.
        /// </summary>
        public string netusb_menu_page_count { get; private set; }

        public string netusb_menu_line_1_text { get; private set; }

        public string netusb_menu_line_1_attribute { get; private set; }

        public string netusb_menu_line_1_thumbnail { get; private set; }

        public string netusb_menu_line_2_text { get; private set; }

        public string netusb_menu_line_2_attribute { get; private set; }

        public string netusb_menu_line_2_thumbnail { get; private set; }

        public string netusb_menu_line_3_text { get; private set; }

        public string netusb_menu_line_3_attribute { get; private set; }

        public string netusb_menu_line_3_thumbnail { get; private set; }

        public string netusb_menu_line_4_text { get; private set; }

        public string netusb_menu_line_4_attribute { get; private set; }

        public string netusb_menu_line_4_thumbnail { get; private set; }

        public string netusb_menu_line_5_text { get; private set; }

        public string netusb_menu_line_5_attribute { get; private set; }

        public string netusb_menu_line_5_thumbnail { get; private set; }

        public string netusb_menu_line_6_text { get; private set; }

        public string netusb_menu_line_6_attribute { get; private set; }

        public string netusb_menu_line_6_thumbnail { get; private set; }

        public string netusb_menu_line_7_text { get; private set; }

        public string netusb_menu_line_7_attribute { get; private set; }

        public string netusb_menu_line_7_thumbnail { get; private set; }

        public string netusb_menu_line_8_text { get; private set; }

        public string netusb_menu_line_8_attribute { get; private set; }

        public string netusb_menu_line_8_thumbnail { get; private set; }

        public Uri BaseUri { get; private set; }

        public void SetBaseUri(Uri baseUri) => BaseUri = baseUri;

        /// <summary>
        /// Pages needed for max_line entries, rounded up: 17 lines give 3 pages, 16 give 2 and 0
        /// gives 0. Returns an empty string when max_line is missing or non-numeric.
        /// </summary>
        internal string PageCountConverter()
        {
            int line;

            if (int.TryParse(netusb_menu_max_line, out line))
            {
                return GetPageNumberFromLine(line).ToString();
            }

            return string.Empty;
        }

        internal string PageNumberConverter()
        {
            string index = netusb_menu_index;
            string maxLine = netusb_menu_max_line;

            int i;
            int m;

            if (int.TryParse(index, out i) && int.TryParse(maxLine, out m))
            {
                int current = GetPageNumberFromLine(i + 1);
                int max = GetPageNumberFromLine(m);
                if (max < current)
                {
                    current = max;
                }

                return current.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Ceiling of line / 8: the integer quotient, plus one when a remainder is left. Example: 9
        /// gives quotient 1 and remainder 1, so page 2. For zero or negative input the remainder is
        /// not positive, so the truncated quotient is returned unchanged.
        /// </summary>
        private static int GetPageNumberFromLine(int line)
        {
            int linePerPage = 8;

            double r = ((double)(line)) % ((double)linePerPage);
            int p = (line) / linePerPage;

            if (r > 0.0)
            {
                return p + 1;
            }

            return p;
        }

        public void LoadData(JObject json)
        {
            netusb_menu_layer = json.EvaluateJsonPath("$.menu_layer");

            netusb_menu_max_line = json.EvaluateJsonPath("$.max_line");

            netusb_menu_index = json.EvaluateJsonPath("$.index");

            netusb_menu_playing_index = json.EvaluateJsonPath("$.playing_index");

            netusb_menu_name = json.EvaluateJsonPath("$.menu_name");

            netusb_menu_line_1_text = json.EvaluateJsonPath("$.list_info[0].text");

            netusb_menu_line_1_attribute = json.EvaluateJsonPath("$.list_info[0].attribute");

            netusb_menu_line_1_thumbnail = json.EvaluateJsonPath("$.list_info[0].thumbnail");

            netusb_menu_line_2_text = json.EvaluateJsonPath("$.list_info[1].text");

            netusb_menu_line_2_attribute = json.EvaluateJsonPath("$.list_info[1].attribute");

            netusb_menu_line_2_thumbnail = json.EvaluateJsonPath("$.list_info[1].thumbnail");

            netusb_menu_line_3_text = json.EvaluateJsonPath("$.list_info[2].text");

            netusb_menu_line_3_attribute = json.EvaluateJsonPath("$.list_info[2].attribute");

            netusb_menu_line_3_thumbnail = json.EvaluateJsonPath("$.list_info[2].thumbnail");

            netusb_menu_line_4_text = json.EvaluateJsonPath("$.list_info[3].text");

            netusb_menu_line_4_attribute = json.EvaluateJsonPath("$.list_info[3].attribute");

            netusb_menu_line_4_thumbnail = json.EvaluateJsonPath("$.list_info[3].thumbnail");

            netusb_menu_line_5_text = json.EvaluateJsonPath("$.list_info[4].text");

            netusb_menu_line_5_attribute = json.EvaluateJsonPath("$.list_info[4].attribute");

            netusb_menu_line_5_thumbnail = json.EvaluateJsonPath("$.list_info[4].thumbnail");

            netusb_menu_line_6_text = json.EvaluateJsonPath("$.list_info[5].text");

            netusb_menu_line_6_attribute = json.EvaluateJsonPath("$.list_info[5].attribute");

            netusb_menu_line_6_thumbnail = json.EvaluateJsonPath("$.list_info[5].thumbnail");

            netusb_menu_line_7_text = json.EvaluateJsonPath("$.list_info[6].text");

            netusb_menu_line_7_attribute = json.EvaluateJsonPath("$.list_info[6].attribute");

            netusb_menu_line_7_thumbnail = json.EvaluateJsonPath("$.list_info[6].thumbnail");

            netusb_menu_line_8_text = json.EvaluateJsonPath("$.list_info[7].text");

            netusb_menu_line_8_attribute = json.EvaluateJsonPath("$.list_info[7].attribute");

            netusb_menu_line_8_thumbnail = json.EvaluateJsonPath("$.list_info[7].thumbnail");

            // These run last because they read netusb_menu_index and netusb_menu_max_line set
            // above.
            netusb_menu_page_number = PageNumberConverter();

            netusb_menu_page_count = PageCountConverter();
        }
    }
}
