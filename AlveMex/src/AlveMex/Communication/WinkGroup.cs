/*
 * Maps a light group's aggregated JSON readings onto the group's variables. The constructor passes
 * the hub and id to the base device. LoadJson reads the "reading_aggregation" object. For each
 * variable in the inherited Variables, it picks one aggregate value by the variable's Attribute
 * and stores it as a string through SetVariable. Missing readings fall back to fixed defaults.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    class WinkGroup : WinkDevice
    {
        public WinkGroup(WinkHub client, string deviceId) : base(client, deviceId)
        {

        }

        /*
        "desired_state": {
          "powered": true,
          "brightness": 1,
          "color_temperature": 0,
          "color_hsb": { // all floating point numbers
            "hue": 0.5,
            "saturation": 0.4,
            "brightness": 1
          }
        },
        "reading_aggregation": {
          "powered": {
            "and": false,
            "or": true,
            "total": 3,
            "powered_true": 2,
            "powered_false": 1
          },
          "brightness": {
            "min": 0.420392156862745,
            "max": 1,
            "average": 0.760196078431373
          },
          "color_temperature": {
            "min": 2661,
            "max": 2856,
            "average": 2704
          },
          "color_hsb": {
            "hue": {
              "min": 0.128719285714285,
              "max": 0.159574047619047,
              "average": 0.138051476190476
            },
            "saturation": {
              "min": 0.568650793650793,
              "max": 0.811428571428571,
              "average": 0.682760317460316
            }
          }
        }
        }
        */

        public override void LoadJson(JObject json)
        {
            // The `as` cast yields null when the key is absent or not an object, and then no
            // variable is touched, so earlier values stay.
            JObject readingAggregation = json["reading_aggregation"] as JObject;

            if (readingAggregation != null)
            {
                // Only the four attributes below get a value; variables with any other attribute
                // keep what they had.
                foreach (WinkVariable item in Variables)
                {
                    switch (item.Attribute)
                    {
                        case "powered":
                            {
                                // Uses the "or" aggregate, so the group counts as on if any member
                                // is: with 2 of 3 powered, "or" is true and "true" is stored. A
                                // missing property or key gives null, which stores "false".
                                bool? powered = (bool?)readingAggregation.Property("powered")?.Value["or"];

                                if (powered.HasValue && powered.Value)
                                {
                                    item.SetVariable("true");
                                    break;
                                }

                                item.SetVariable("false");
                                break;
                            }
                        case "brightness":
                            {
                                // Takes the members' average, such as 0.760196078431373 from min
                                // 0.42 and max 1. ToString uses the current culture, so the
                                // decimal separator may vary; a missing value stores "0".
                                double? brightness = (double?)readingAggregation.Property("brightness")?.Value["average"];

                                if (brightness.HasValue)
                                {
                                    item.SetVariable(brightness.Value.ToString());
                                    break;
                                }

                                item.SetVariable("0");
                                break;
                            }
                        case "color_temperature":
                            {
                                // The average of member temperatures, such as 2704, is stored as
                                // "2704"; a missing value stores "0".
                                double? temp = (double?)readingAggregation.Property("color_temperature")?.Value["average"];

                                if (temp.HasValue)
                                {
                                    item.SetVariable(temp.Value.ToString());
                                    break;
                                }

                                item.SetVariable("0");
                                break;
                            }
                        case "color_hsb":
                            {
                                // Both averages must be present, and the conversion below fixes
                                // brightness at 1, so only hue and saturation shape the stored hex
                                // colour.
                                double? hue = (double?)readingAggregation.Property("color_hsb")?.Value["hue"]?["average"];
                                double? sat = (double?)readingAggregation.Property("color_hsb")?.Value["saturation"]?["average"];

                                if (hue.HasValue && sat.HasValue)
                                {
                                    string val = ColorConverter.HsvToHex(hue.Value, sat.Value, 1);
                                    item.SetVariable(val);
                                    break;
                                }

                                //Default
                                item.SetVariable("#000000");
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
        }
    }
}
