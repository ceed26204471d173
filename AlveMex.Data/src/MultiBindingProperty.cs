namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class MultiBindingProperty
    {
        /// <summary>
        /// The child must be a MultiBinding element in the Microsoft presentation namespace, not
        /// the AlveMex one.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("MultiBinding", Namespace="http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        public MultiBinding Value { get; set; }
    }
}
