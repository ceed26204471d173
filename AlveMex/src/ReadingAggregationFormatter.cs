/*
 * Reads the "reading_aggregation" object from a JSON report and, for each attribute from
 * GetAttributes whose d() value is one of four known keys, passes a string built from that object
 * to the attribute's d(string) overload. Fields that are absent give fallback strings ("false",
 * "0" or "#000000").
 */
using Newtonsoft.Json.Linq;

internal sealed class ReadingAggregationFormatter : DeviceState
{
    public ReadingAggregationFormatter(DeviceType configFile, string sectionName) : base(configFile, sectionName)
    {
    }

    public override void ApplyState(JObject report)
    {
        var ee = report["reading_aggregation"] as JObject;
        // When the report has no "reading_aggregation" object, no attribute is touched.
        if (ee != null)
        {
            foreach (DeviceAttribute vo in GetAttributes())
            {
                // Any d() value other than the four cases below leaves that attribute unchanged.
                switch (vo.d())
                {
                    case "powered":
                        var bv = ee.Property("powered");
                        // Reads the "or" member of the powered entry; a missing property, a null
                        // value or false all produce "false".
                        bool? powered = (bool?)bv?.Value["or"];
                        if (powered == true)
                        {
                            vo.d("true");
                        }
                        else
                        {
                            vo.d("false");
                        }
                        break;
                    case "brightness":
                        // A missing property gives "0"; interpolation formats the double with the
                        // current culture, so 12.5 can become "12,5".
                        var brightness = (double?)ee.Property("brightness")?.Value["average"];
                        if (brightness != null)
                        {
                            vo.d($"{brightness}");
                        }
                        else
                        {
                            vo.d("0");
                        }
                        break;
                    case "color_temperature":
                        // Same "average" lookup and "0" fallback as brightness.
                        var color_temperature = (double?)ee.Property("color_temperature")?.Value["average"];
                        if (color_temperature != null)
                        {
                            vo.d($"{color_temperature}");
                        }
                        else
                        {
                            vo.d("0");
                        }
                        break;
                    case "color_hsb":
                        var hue = (double?)ee.Property("hue")?.Value["average"];
                        var sat = (double?)ee.Property("saturation")?.Value["average"];
                        // Hue and saturation must both be present; the third argument to HsvToHex
                        // is fixed at 1.
                        if (hue != null && sat != null)
                        {
                            var colorHex = ColorConversion.HsvToHex(hue.Value, sat.Value, 1);
                            vo.d(colorHex);
                        }
                        else
                        {
                            vo.d("#000000");
                        }
                        break;
                }
            }
        }
    }
}
