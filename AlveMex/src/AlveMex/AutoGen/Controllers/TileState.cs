/*
 * Holds one tile's settings: a device attribute reference, plus an optional on value and format
 * string that are set only by the constructor.
 */
using AlveMex.Data;
using Jint;
using System;

namespace AlveMex.AutoGen.Controllers
{
    struct TileState
    {
        internal string Attribute { get; private set; }
        internal string OnValue { get; private set; }
        internal string StringFormat { get; private set; }

        public TileState(string attribute, string on = null, string stringFormat = null)
        {
            // An attribute "power" becomes "@Device.power"; a null attribute gives "@Device.".
            Attribute = "@Device." + attribute;
            OnValue = on;
            StringFormat = stringFormat;
        }
    }
}
