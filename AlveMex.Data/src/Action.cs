/*
 * Defines the action, condition and setter shapes that XmlSerializer maps to and from XAML-style
 * markup. The five action classes share the Name attribute from ActionBase, and each overrides
 * Conditions so that its wrapper element is named after itself. A value may arrive as a plain
 * string attribute or as a nested multi-binding element, and both are kept side by side.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    #region Actions
    public abstract class ActionBase
    {
        /// <summary>
        /// Written in the XAML language namespace, so it appears as a prefixed name attribute
        /// rather than one in the element's own namespace.
        /// </summary>
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Ignored at this level so that only each subclass's override is mapped; that override
        /// carries its own wrapper element name, such as DataAction.Conditions.
        /// </summary>
        [XmlIgnore]
        public abstract List<Condition> Conditions
        {
            get;
            set;
        }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class PropertyAction : ActionBase
    {
        [XmlArray("PropertyAction.Conditions")]
        public override List<Condition> Conditions
        {
            get;
            set;
        }

        [XmlAttribute]
        public string TargetName
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Property
        {
            get;
            set;
        }
        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// Nested element alternative to the Value attribute, for a value built from a
        /// multi-binding; both may be present, and nothing here decides which one applies.
        /// </summary>
        [XmlElement("PropertyAction.Value")]
        public MultiBindingProperty MultiBindingValue
        {
            get;
            set;
        }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class MethodAction : ActionBase
    {
        [XmlArray("MethodAction.Conditions")]
        public override List<Condition> Conditions
        {
            get;
            set;
        }

        [XmlAttribute]
        public string TargetName
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Method
        {
            get;
            set;
        }
        [XmlAttribute]
        public string Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// This element is named MethodAction.Parameters, but it does not clash with the Parameters
        /// attribute, because one is an element and the other an attribute.
        /// </summary>
        [XmlElement("MethodAction.Parameters")]
        public MultiBindingProperty MultiBindingValue
        {
            get;
            set;
        }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class DataAction : ActionBase
    {
        [XmlArray("DataAction.Conditions")]
        public override List<Condition> Conditions
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Binding
        {
            get;
            set;
        }

        /// <summary>
        /// The initializer leaves "=" in place whenever the attribute is absent from the markup.
        /// There is no DefaultValue attribute, so the serializer still writes it out even when it
        /// is "=".
        /// </summary>
        [XmlAttribute]
        public string Operator
        {
            get;
            set;
        } = "=";

        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }

        [XmlElement("DataAction.Value")]
        public MultiBindingProperty MultiBindingValue
        {
            get;
            set;
        }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class DelayAction : ActionBase
    {
        [XmlArray("DelayAction.Conditions")]
        public override List<Condition> Conditions
        {
            get;
            set;
        }

        /// <summary>
        /// Plain integer attribute, which stays at zero when the markup omits it.
        /// </summary>
        [XmlAttribute]
        public int Interval
        {
            get;
            set;
        }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class ScriptAction : ActionBase
    {
        [XmlArray("ScriptAction.Conditions")]
        public override List<Condition> Conditions
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Script
        {
            get;
            set;
        }
    }
    #endregion

    #region Condition 
    /// <summary>
    /// Carries the same XAML-namespace Name as the actions. IsRegularExpression is kept as raw
    /// text, so this class does no parsing of it.
    /// </summary>
    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class Condition
    {
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Binding
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }

        [XmlAttribute]
        public string IsRegularExpression
        {
            get;
            set;
        }
    }
    #endregion

    #region Setter
    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class Setter
    {
        [XmlAttribute]
        public string Property
        {
            get;
            set;
        }

        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }

        [XmlElement("Setter.Value")]
        public MultiBindingProperty MultiBindingValue
        {
            get;
            set;
        }
    }
    #endregion
}
