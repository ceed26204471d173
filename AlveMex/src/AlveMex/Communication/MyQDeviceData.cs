/*
 * Holds one device's type, ID and latest State string together with its bound variables.
 * UpdateVariables pushes State into the variables that carry a door_state or light_state
 * attribute.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    class MyQDeviceData
    {

        public MyQDeviceType DeviceType { get; private set; }
        public string ID { get; private set; }
        public string State { get; set; }
        public List<MyQVariable> Variables { get; }

        public MyQDeviceData(MyQDeviceType type, string id)
        {
            DeviceType = type;
            ID = id;
            Variables = new List<MyQVariable>();
        }

        public void UpdateVariables()
        {
            foreach (MyQVariable var in Variables)
            {
                MyQDeviceAttribute attr = var.Attribute;
                // Variables with any other attribute are left unchanged.
                switch (attr)
                {
                    case MyQDeviceAttribute.door_state:
                    case MyQDeviceAttribute.light_state:
                        var.SetVariable(State);
                        break;
                }
            }
        }
    }
}
