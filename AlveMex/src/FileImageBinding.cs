/*
 * Turns a bound string into an ExtendedFileImageSource and caches one source for each distinct
 * name, so repeated values reuse the same object.
 */
using System.Collections.Generic;
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;

internal sealed class FileImageBinding : PropertyBinding2
{
    private readonly Dictionary<string, ExtendedFileImageSource> imageSources = new Dictionary<string, ExtendedFileImageSource>();
    private string fileName;

    public FileImageBinding(BindableProperty property)
      : base(property, true)
    {
    }

    protected override object GetFileName(object value) => (object) this.fileName;

    protected override object ToImageSource(object value)
    {
      string source = value as string;
      // The name is stored before the empty check, so GetFileName reports the latest value even
      // when it is null or empty.
      this.fileName = source;
      if (string.IsNullOrEmpty(source))
        return (object) null;
      ExtendedFileImageSource fileImageSource;
      // Entries are only ever added, so the cache grows with each new name.
      if (!this.imageSources.TryGetValue(source, out fileImageSource))
      {
        fileImageSource = IconCodec.b(source);
        this.imageSources.Add(source, fileImageSource);
      }
      return (object) fileImageSource;
    }
}
