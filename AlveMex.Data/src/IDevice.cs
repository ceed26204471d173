/*
 * A device contract that joins INameAndIcon with a Name, a PropertyChanged event and two template
 * names, and it declares the event itself rather than inheriting INotifyPropertyChanged.
 */
namespace AlveMex.Data
{
    using System.ComponentModel;

    public interface IDevice : INameAndIcon
    {
        string Name { get; }

        event PropertyChangedEventHandler PropertyChanged;

        string TileTemplate { get; set; }
        string DetailsTemplate { get; set; }
    }
}
