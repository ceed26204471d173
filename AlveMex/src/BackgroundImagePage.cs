/*
 * Lists background images and reports the user's choice to subscribers as a file name through a
 * private event. The list holds an optional "Default (...)" entry for the current image, one
 * built-in plain entry chosen by theme, a built-in arch image, and every file in the project
 * images directory. Tapping the default entry or a built-in entry raises the event at once.
 * Tapping an imported entry opens a sheet to delete, rename or apply it. Import, apply and replace
 * go through a license-based file-count check, and delete and rename keep app settings and group
 * backgrounds in step through ReplaceImages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AlveMex.App;
using AlveMex.Data;
using AlveMex.Data.Translations;
using AlveMex.Forms.Core;

using Page = Xamarin.Forms.Page;
using View = Xamarin.Forms.View;
using NavigationPage = AlveMex.Data.NavigationPage;

internal sealed class BackgroundImagePage : ContentPage
{
    /// <summary>
    /// Shared by every item template so that each cell turns its bound icon value into an image
    /// source.
    /// </summary>
    private static readonly IconConverter stringToImageSourceConverter = new IconConverter();
    /// <summary>
    /// The built-in entries are static and shared by every page instance; InitializeItemSource adds
    /// either this one or grid, depending on the theme.
    /// </summary>
    private static readonly BackgroundImage none = new BackgroundImage { DisplayName = "None", FileName = "Background.png", Icon = "white_background.png" };
    private static readonly BackgroundImage grid = new BackgroundImage { DisplayName = "None", FileName = "Background.png", Icon = "white_background.png" };
    private static readonly BackgroundImage gateWayArch = new BackgroundImage { DisplayName = "GatewayArch", FileName = "GatewayArch.png", Icon = "gateway_arch_thumbnail.jpg" };

    /// <summary>
    /// Rebuilt by InitializeItemSource, then bound as ItemsSource; DeleteItem removes from it and
    /// IsImageLimitReached searches it.
    /// </summary>
    private ObservableCollection<BackgroundImage> backgroundImages;
    /// <summary>
    /// File name of the current background given to the constructor; it decides whether a "Default
    /// (...)" entry is shown and what it says.
    /// </summary>
    private readonly string selectedBackgroundImage;
    /// <summary>
    /// Outside code can subscribe only through the two handler methods below; the argument is a
    /// file name, or null for the "Default (...)" entry.
    /// </summary>
    private event EventHandler<string> ItemSelected;

    public BackgroundImagePage(string backgroundImage)
    {
        // Must be assigned before CreateContent runs, because InitializeItemSource reads it to
        // build the first entry.
        selectedBackgroundImage = backgroundImage;

        Title = Translations.Get("Background Image");
        Padding = new Thickness(0, 0, 0, 0);
        BackgroundColor = Color.Transparent;
        Content = CreateContent();
        PageRegistry.ApplyPageStyle(this);
    }

    public void AddImageSelectedHandler(EventHandler<string> itemSelected)
    {
        ItemSelected += itemSelected;
    }

    public void RemoveImageSelectedHandler(EventHandler<string> itemSelected)
    {
        ItemSelected -= itemSelected;
    }

    /// <summary>
    /// Sets this page's attached background property to the built-in file; delete and rename call
    /// it when the affected image is the current resource.
    /// </summary>
    private void SetNoneImageAsSelected()
    {
        SetValue(AttachedProperties.BackgroundImageProperty, "Background.png");
    }

    private View CreateContent()
    {
        // The collection must be filled before it is bound as ItemsSource below.
        InitializeItemSource();

        ExtendedCollectionView collectionView = LayoutHelpers.CreateExtendedCollectionView(60.0);
        // With no selection state, taps arrive only through ItemClicked.
        collectionView.SelectionMode = SelectionMode.None;
        collectionView.BackgroundColor = Color.Transparent;
        collectionView.ItemClicked += CollectionView_ItemClicked;
        collectionView.ItemTemplate = CreateCollectionViewItemTemplate();
        collectionView.ItemsSource = backgroundImages;
        collectionView.Margin = new Thickness(0, 0, 0, 0);

        ExtendedButton extendedButton = LayoutHelpers.CreateExtendedButton();
        extendedButton.Icon = FontIcons.ToFontIconSource(FontSymbol.FileRename);
        extendedButton.Text = Translations.Get("Import");
        extendedButton.ShowIconAsMonochrome = false;
        extendedButton.Clicked += ImportButton_Clicked;
        extendedButton.Margin = new Thickness(12, 0, 0, 0);
        extendedButton.IconSpacing = 29;

        StackLayout stackLayout = new StackLayout();

        stackLayout.VerticalOptions = LayoutOptions.StartAndExpand;
        stackLayout.Padding = new Thickness(0, 0, 0, 0);
        stackLayout.Spacing = 0;

        stackLayout.Children.Add(collectionView);
        stackLayout.Children.Add(extendedButton);

        return stackLayout;
    }

    private void InitializeItemSource()
    {
        // Entry order is the optional default entry, then the theme entry, then the arch, then
        // imported files in the order Directory.GetFiles returns them.
        backgroundImages = new ObservableCollection<BackgroundImage>();

        if (!string.IsNullOrEmpty(selectedBackgroundImage))
        {
            // FileName is left null, so choosing this entry raises the selection with null: the
            // default applies.
            BackgroundImage selectedImage = new BackgroundImage { FileName = null };

            // For example, "GatewayArch.png" gives "Default (GatewayArch)" with the arch
            // thumbnail, while "Beach.jpg" gives "Default (Beach.jpg)" with its icon from
            // GetBackgroundImagePath.
            switch (selectedBackgroundImage)
            {
                case "Background.png":
                    selectedImage.DisplayName = "Default (None)";
                    selectedImage.Icon = "white_background.png";
                    break;
                case "GatewayArch.png":
                    selectedImage.DisplayName = "Default (GatewayArch)";
                    selectedImage.Icon = "gateway_arch_thumbnail.jpg";
                    break;
                default:
                    selectedImage.DisplayName = "Default (" + selectedBackgroundImage + ")";
                    selectedImage.Icon = selectedBackgroundImage.GetBackgroundImagePath();
                    break;
            }

            backgroundImages.Add(selectedImage);
        }

        if (App.Current.Manager.IsDarkTheme())
        {
            backgroundImages.Add(none);
        }
        else
        {
            backgroundImages.Add(grid);
        }

        backgroundImages.Add(gateWayArch);

        string dictionaryPath = App.Current.Manager.GetProjectImagesDirectory();

        // The directory is first created by an import, so until then only the built-in entries
        // appear.
        if (Directory.Exists(dictionaryPath))
        {
            foreach (string path in Directory.GetFiles(dictionaryPath))
            {
                string fileName = Path.GetFileName(path);
                string displayName = Path.GetFileNameWithoutExtension(path);

                // Icon is the file name behind a "**" prefix, and RenameItem rebuilds it the same
                // way; DeleteItem and RenameItem compare this value with GetResourcePath.
                backgroundImages.Add(new BackgroundImage { DisplayName = displayName, FileName = fileName, Icon = "**" + fileName, CustomImage = true });
            }
        }
    }

    private DataTemplate CreateCollectionViewItemTemplate()
    {
        return new DataTemplate(() =>
        {
            IconAndTextControl iconAndTextControl = LayoutHelpers.CreateIconAndTextControl();

            iconAndTextControl.IconSize = 48;
            iconAndTextControl.SetBinding(IconAndTextControl.IconProperty, "IconSource", converter: stringToImageSourceConverter);
            iconAndTextControl.SetBinding(IconAndTextControl.TextProperty, "DisplayName");
            iconAndTextControl.ShowIconAsMonochrome = false;
            iconAndTextControl.HeightRequest = 60;

            return iconAndTextControl;
        });
    }

    /// <summary>
    /// Example: if "photo.jpg" exists, this tries "photo (1).jpg", then "photo (2).jpg", and so on;
    /// each candidate is built from the original name, so suffixes never stack.
    /// </summary>
    private string GetUniqueDestinationPath(string directory, string originalFileName)
    {
        string destPath = Path.Combine(directory, originalFileName);
        string extension = Path.GetExtension(destPath);
        string name = Path.GetFileNameWithoutExtension(destPath);

        int duplicateCount = 0;

        while (File.Exists(destPath))
        {
            duplicateCount++;
            destPath = Path.Combine(directory, $"{name} ({duplicateCount}){extension}");
        }

        return destPath;
    }

    /// <summary>
    /// Resets the page to the built-in image first if the deleted image is the current resource,
    /// then removes the file, if present, and the list entry.
    /// </summary>
    private void DeleteItem(BackgroundImage deletedImage)
    {
        if (AppManagerBase.Current.GetResourcePath() == deletedImage.Icon)
        {
            SetNoneImageAsSelected();
        }

        string fileName = deletedImage.FileName;
        string path = Path.Combine(App.Current.Manager.GetProjectImagesDirectory(), fileName);

        if (File.Exists(path))
        {
            File.Delete(path);
        }

        backgroundImages.Remove(deletedImage);

        // App settings that used this file move to "Background.png", and any group or collection
        // that used it has its image set to null.
        ReplaceImages(fileName, null, "Background.png");
    }

    /// <summary>
    /// Returns true when the caller must stop. It counts files in the directory, not list entries:
    /// under the limit, or with an active license, the answer is false; otherwise a sheet offers
    /// license details or replacing an imported image.
    /// </summary>
    private async Task<bool> IsImageLimitReached(int limit)
    {
        string directory = App.Current.Manager.GetProjectImagesDirectory();

        if (Directory.GetFiles(directory).Length < limit)
        {
            return false;
        }

        if (ProLicense.IsActive())
        {
            return false;
        }

        // The first imported entry in list order is the one offered for replacement.
        BackgroundImage selected = backgroundImages.Where(x => x.CustomImage).First();
        string productNameToReplace = "AlveMex Pro";
        string buttonToReplace = "Replace " + selected.DisplayName;

        var result = await DisplayActionSheet("You need a Pro license to import an additional image.", null, "Cancel", new[] { productNameToReplace, buttonToReplace });

        if (result != null)
        {
            if (result.Equals(buttonToReplace))
            {
                DeleteItem(selected);

                // Counts the files again after the delete: with limit 1 and one file, the count
                // falls to 0, so this returns false and the import goes on.
                return Directory.GetFiles(directory).Length >= limit;
            }
            else if (result.Equals(productNameToReplace))
            {
                await ProLicense.ShowFeaturesAlert("With \"AlveMex Pro\" you get access to extra features like using unlimited background images & loading custom HRP files created with our PC Designer software.");
            }
        }

        // Reached on cancel or after the license details; it returns false only if a license is
        // active by now.
        return !ProLicense.IsActive();
    }

    private void CollectionView_ItemClicked(object sender, object item)
    {
        BackgroundImage selectedItem = item as BackgroundImage;
        string fileName = selectedItem.FileName;

        // The "Default (...)" entry at the top (null file name) and the two built-in files are
        // applied straight away; every other entry opens the options sheet.
        if (fileName == null || fileName == "Background.png" || fileName == "GatewayArch.png")
        {
            // Built-in files and the null default go straight to subscribers without a limit
            // check.
            OnItemSelected(fileName);
            return;
        }

        ShowItemOptions(selectedItem);
    }

    private void OnItemSelected(string fileName)
    {
        ItemSelected?.Invoke(this, fileName);
    }

    /// <summary>
    /// As an async void handler, it cannot pass exceptions to a caller, so every failure is shown
    /// as an alert instead.
    /// </summary>
    private async void ImportButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            string directory = App.Current.Manager.GetProjectImagesDirectory();

            if (!Directory.Exists(directory))
            {
                // Created before the limit check, because IsImageLimitReached calls
                // Directory.GetFiles on this path.
                Directory.CreateDirectory(directory);
            }

            // With limit 1, an unlicensed user may import while the directory is empty; once one
            // file exists, the replace/license sheet appears.
            if (await IsImageLimitReached(1))
            {
                return;
            }

            var photo = await MediaPicker.PickPhotoAsync();

            if (photo != null)
            {
                string localFile = GetUniqueDestinationPath(directory, photo.FileName);

                using (Stream stream = await photo.OpenReadAsync())
                using (FileStream newStream = File.Create(localFile))
                    stream.CopyTo(newStream);

                await Task.Delay(100);

                // Subscribers receive only the new file name, not the full path.
                OnItemSelected(Path.GetFileName(localFile));
            }
        }
        catch (Exception exception)
        {
            await App.Current.Manager.DisplayAlert("", exception.Message, null, "OK");
        }
    }

    private async void ShowItemOptions(BackgroundImage selectedItem)
    {
        try
        {
            string fileName = selectedItem.FileName;
            string remove = "Delete";
            string rename = "Rename";
            string setAsBackground = "Set As Background";

            // "Cancel" is passed as the cancel button and no destructive button is given;
            // selection is null if the sheet is dismissed.
            string selection = await DisplayActionSheet($"What would you like to do with '{selectedItem.DisplayName}'?", "Cancel", null, remove, rename, setAsBackground);

            if (selection != null)
            {
                if (selection.Equals(remove))
                {
                    DeleteItem(selectedItem);
                }
                else if (selection.Equals(rename))
                {
                    await RenameItem(selectedItem);
                }
                else if (selection.Equals(setAsBackground))
                {
                    // Applying uses limit 2, so without a license an imported image can be applied
                    // while the directory holds fewer than two files.
                    if (!await IsImageLimitReached(2))
                    {
                        OnItemSelected(fileName);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            await App.Current.Manager.DisplayAlert("", exception.Message, null, "OK");
        }
    }

    private async Task RenameItem(BackgroundImage selectedItem)
    {
        string fileName = selectedItem.FileName;

        // Same reset as in DeleteItem when the renamed image is the current resource.
        if (AppManagerBase.Current.GetResourcePath() == selectedItem.Icon)
        {
            SetNoneImageAsSelected();
        }

        string directory = App.Current.Manager.GetProjectImagesDirectory();
        string path = Path.Combine(directory, fileName);
        string name = Path.GetFileNameWithoutExtension(path);
        string extension = Path.GetExtension(path);

        // A null result means the dialog was cancelled, and nothing changes.
        string toBeName = await App.Current.Manager.DisplayInputAlert("Rename Image", name, "OK", "Cancel");

        if (toBeName != null)
        {
            toBeName = toBeName.Trim();

            if (!string.IsNullOrWhiteSpace(toBeName))
            {
                // Rejects any character from Path.GetInvalidFileNameChars; the extension is kept,
                // so renaming "Beach.jpg" to " Sunset " gives "Sunset.jpg".
                if (new string(toBeName.Where(x => Path.GetInvalidFileNameChars().Contains(x)).ToArray()).Length > 0)
                {
                    await App.Current.Manager.DisplayAlert("", "The name you entered has an invalid FileName character.", null, "OK");
                }
                else
                {
                    string newName = toBeName + extension;
                    string newPath = Path.Combine(directory, newName);

                    if (File.Exists(newPath))
                    {
                        await App.Current.Manager.DisplayAlert("", "The name you entered already exists.", null, "OK");
                    }
                    else
                    {
                        selectedItem.Icon = null;

                        // Copy then delete: if the copy throws, the original stays and the
                        // exception reaches ShowItemOptions' alert.
                        File.Copy(path, newPath);
                        File.Delete(path);

                        selectedItem.DisplayName = toBeName;
                        selectedItem.FileName = newName;
                        selectedItem.Icon = "**" + newName;

                        // Passes the new name both as the group value and as the app default, so
                        // every reference to the old name follows the rename.
                        ReplaceImages(fileName, newName, newName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches previousImage against the app setting and against every collection and its groups.
    /// The app setting is set to defaultBackgroundImage, saved at once, and pushed to the main page
    /// definition and the "BackgroundImage" variable; collections and groups are set to newImage.
    /// </summary>
    private void ReplaceImages(string previousImage, string newImage, string defaultBackgroundImage)
    {
        bool updated = false;

        if (AppSettings.Current.BackgroundImage == previousImage)
        {
            AppSettings.Current.BackgroundImage = defaultBackgroundImage;
            AppManagerBase.Current.SaveAppSettingsFile();

            NavigationPage navigationPage = PageLoader.GetPageDefinition("MainPage.xaml") as NavigationPage;
            navigationPage.BackgroundImage = defaultBackgroundImage.GetBackgroundImagePath();

            // Pushes the resolved path, not the bare file name, so it matches what the main page
            // definition now holds.
            App.Current.GetApplicationLifter().Controller.GetVariables()["BackgroundImage"].SetRoomActionResult(navigationPage.BackgroundImage);
        }

        foreach (GroupCollection collection in Groups.Current.Collections)
        {
            if (collection.BackgroundImage == previousImage)
            {
                collection.BackgroundImage = newImage;
                updated = true;
            }

            if (collection.Groups != null)
            {
                foreach (Group group in collection.Groups)
                {
                    if (group.BackgroundImage == previousImage)
                    {
                        group.BackgroundImage = newImage;
                        updated = true;
                    }
                }
            }
        }

        // Saves the rooms file once at the end, and only if at least one collection or group
        // matched.
        if (updated)
        {
            AppManagerBase.Current.SaveRoomsFileForNormal();
        }
    }
}
