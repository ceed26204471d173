/*
 * Shows a list of background images and raises ImageSelected with the file name the user picks.
 * The list holds an optional "Default" entry, a built-in blank entry chosen by theme, a built-in
 * arch entry, and one entry per file in the project images directory. Picking a built-in entry
 * raises the event at once, while a custom file opens an action sheet to delete, rename or set it
 * as the background. Import copies a picked photo into the images directory under a name that does
 * not collide with an existing file. Set-as-background and import first pass a Pro-license check
 * that counts files in that directory. Deleting or renaming a file rewrites any app-setting,
 * collection or group background that named the old file, and saves the changes.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.App.Icons;
using AlveMex.Data;
using AlveMex.Data.Translations;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using View = Xamarin.Forms.View;
using NavigationPage = AlveMex.Data.NavigationPage;

namespace AlveMex.App.Pages
{
    class BackgroundImagePage : ContentPage
    {
        /// <summary>
        /// Raised with the chosen file name; for the "Default" entry the name is null.
        /// </summary>
        public event EventHandler<string> ImageSelected;
        /// <summary>
        /// Shared by every item template to turn each item's bound icon value into an image source.
        /// </summary>
        private static readonly HRListViewIconConverter _deviceLogoConverter = new HRListViewIconConverter();
        /// <summary>
        /// The dark and light "None" entries are static, so the same instances are reused each time
        /// a page is built; CreateItems adds only the one that matches the current theme.
        /// </summary>
        static readonly BackgroundImage _darkNoneBackgroundImage = new BackgroundImage
        {
            DisplayName = "None",
            FileName = "Background.png",
            Icon = "white_background.png"
        };

        static readonly BackgroundImage _lightNoneBackgroundImage = new BackgroundImage
        {
            DisplayName = "None",
            FileName = "Background.png",
            Icon = "white_background.png"
        };

        static readonly BackgroundImage _archBackgroundImage = new BackgroundImage
        {
            DisplayName = "GatewayArch",
            FileName = "GatewayArch.png",
            Icon = "gateway_arch_thumbnail.jpg"
        };

        /// <summary>
        /// Rebuilt by CreateItems and bound as the collection view's ItemsSource, so adding or
        /// removing items here updates the list on screen.
        /// </summary>
        ObservableCollection<BackgroundImage> _collectionViewItems;

        private readonly string _defaultImage;

        /// <summary>
        /// The default image must be stored before CreateContent runs, because CreateItems reads it
        /// to build the "Default" entry.
        /// </summary>
        public BackgroundImagePage(string defaultImage)
        {
            _defaultImage = defaultImage;
            Title = Translations.Get("Background Image");
            Padding = ControlFactory.CreateThickness(0, 0, 0, 0);
            BackgroundColor = Color.Transparent;
            Content = CreateContent();
            this.SetUseSafeArea();
        }

        /// <summary>
        /// Sets the built-in file as this page's background image property when the current
        /// background file is about to be deleted or renamed.
        /// </summary>
        void ClearBackground()
        {
            SetValue(PageAttachedProperties.BackgroundImageProperty, "Background.png");
        }

        View CreateContent()
        {
            CreateItems();

            // Selection mode is None and taps are handled through ItemClicked, so a row does not
            // stay highlighted after it is tapped.
            var collectionView = ControlFactory.CreateCollectionView(60);
            collectionView.SelectionMode = SelectionMode.None;
            collectionView.BackgroundColor = Color.Transparent;
            collectionView.ItemClicked += OnImageClicked;
            collectionView.ItemTemplate = CreateItemTemplate();
            collectionView.ItemsSource = _collectionViewItems;
            collectionView.Margin = ControlFactory.CreateThickness(0, 0, 0, 0);

            var importButton = ControlFactory.CreateLabelWithIconButton();
            importButton.Icon = FontIconFactory.GetFontIconSource(FontSymbol.Down);
            importButton.Text = Translations.Get("Import");
            importButton.ShowIconAsMonochrome = false;
            importButton.Clicked += OnImportClicked;
            importButton.Margin = ControlFactory.CreateThickness(12, 0, 0, 0);
            importButton.IconSpacing = 29;

            var stack = new StackLayout();
            stack.VerticalOptions = LayoutOptions.StartAndExpand;
            stack.Padding = ControlFactory.CreateThickness(0d, 0d, 0d, 0d);
            stack.Spacing = 0;
            stack.Children.Add(collectionView);
            stack.Children.Add(importButton);
            return stack;
        }

        /// <summary>
        /// The list is built in this order: the optional default, the theme's "None" entry, the
        /// arch entry, and then one entry per file in the images directory.
        /// </summary>
        void CreateItems()
        {
            _collectionViewItems = new ObservableCollection<BackgroundImage>();


            if (!string.IsNullOrEmpty(_defaultImage))
            {
                // FileName stays null, so tapping this entry passes null through OnImageClicked to
                // ImageSelected.
                var item = new BackgroundImage { FileName = null };
                switch (_defaultImage)
                {
                    case "Background.png":
                        item.DisplayName = $"Default (None)";
                        item.Icon = "white_background.png";
                        break;
                    case "GatewayArch.png":
                        item.DisplayName = $"Default (GatewayArch)";
                        item.Icon = "gateway_arch_thumbnail.jpg";
                        break;
                    // Names other than the two built-in files are treated as custom files; for
                    // example, "Sunset.png" is shown as "Default (Sunset.png)" with its icon path
                    // resolved by BackgroundImageHelper.
                    default:
                        item.DisplayName = $"Default ({_defaultImage})";
                        item.Icon = BackgroundImageHelper.GetPathFromFileName(_defaultImage);
                        break;
                }
                _collectionViewItems.Add(item);
            }

            if (App.Current.Manager.IsDarkTheme())
            {
                _collectionViewItems.Add(_darkNoneBackgroundImage);
            }
            else
            {
                _collectionViewItems.Add(_lightNoneBackgroundImage);
            }
            _collectionViewItems.Add(_archBackgroundImage);

            var imageDirectory = App.Current.Manager.GetProjectImagesDirectory();
            // If the images directory does not exist yet, only the built-in entries are listed;
            // OnImportClicked creates the directory.
            if (Directory.Exists(imageDirectory))
            {
                var files = Directory.GetFiles(imageDirectory);
                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file);
                    var displayName = Path.GetFileNameWithoutExtension(file);
                    // Custom entries store the bare file name and an icon of "**" plus that name;
                    // DeleteFile and RenameFile compare this icon value with the current
                    // background to find the active image.
                    _collectionViewItems.Add(new BackgroundImage
                    {
                        DisplayName = displayName,
                        FileName = fileName,
                        Icon = "**" + fileName,
                        CustomImage = true
                    });
                }
            }
        }

        DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var listView = ControlFactory.CreateLabelWithIcon();
                listView.IconSize = 48;
                listView.SetBinding(IconAndTextControl.IconProperty, "IconSource", converter: _deviceLogoConverter);
                listView.SetBinding(IconAndTextControl.TextProperty, "DisplayName");
                listView.ShowIconAsMonochrome = false;
                listView.HeightRequest = 60;
                return listView;
            });
        }

        /// <summary>
        /// Adds a numbered suffix until the name is free. For example, if "photo.jpg" and "photo
        /// (1).jpg" already exist, the loop tries "photo (1).jpg" and then returns the full path of
        /// "photo (2).jpg".
        /// </summary>
        string CreateNewFileName(string directory, string fileName)
        {
            var fullName = Path.Combine(directory, fileName);
            var extension = Path.GetExtension(fullName);
            var name = Path.GetFileNameWithoutExtension(fullName);
            var index = 0;
            while (File.Exists(fullName))
            {
                index++;
                fullName = Path.Combine(directory, $"{name} ({index}){extension}");
            }
            return fullName;
        }

        /// <summary>
        /// Clears the page background when this image is the current one, deletes the file if it
        /// exists, and removes the entry from the list.
        /// </summary>
        void DeleteFile(BackgroundImage image)
        {
            if (AppManagerBase.Current.CurrentBackgroundImage == image.Icon)
            {
                ClearBackground();
            }
            var fileName = image.FileName;
            var filepath = Path.Combine(App.Current.Manager.GetProjectImagesDirectory(), fileName);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            _collectionViewItems.Remove(image);
            // Groups that used the file lose their image (null), and the app setting falls back to
            // the built-in file.
            RenameReferences(fileName, null, "Background.png");
        }


        /// <summary>
        /// Returns true when the caller must stop. The check applies only when the images directory
        /// holds at least maxFileCount files and no license is active. Import passes 1: with one
        /// file present, choosing "Replace" deletes it, the count drops to 0, and the method
        /// returns false so the import goes ahead.
        /// </summary>
        async Task<bool> NeedsToBuyProLicense(int maxFileCount)
        {
            var imageDirectory = App.Current.Manager.GetProjectImagesDirectory();
            
            if (Directory.GetFiles(imageDirectory).Length >= maxFileCount)
            {
                if (!ProLicenseManager.IsLicensed())
                {
                    // The first custom entry in list order is offered as the file to replace.
                    BackgroundImage customImage = _collectionViewItems.Where(x => x.CustomImage).First();
                    var purchasePro = "AlveMex Pro";
                    var replaceFile = $"Replace {customImage.DisplayName}";

                    var action = await DisplayActionSheet($"You need a Pro license to import an additional image.", null, "Cancel", purchasePro, replaceFile);
                    if (action != null)
                    {
                        if (action.Equals(replaceFile))
                        {
                            DeleteFile(customImage);
                            return Directory.GetFiles(imageDirectory).Length >= maxFileCount;
                        }
                        else if (action.Equals(purchasePro))
                        {
                            await ProLicenseManager.PurchaseLicense("With \"AlveMex Pro\" you get access to extra features like using unlimited background images & loading custom HRP files created with our PC Designer software.");
                        }
                    }
                    // Reached after Cancel or after a purchase attempt, so a successful purchase
                    // lets the caller continue.
                    return !ProLicenseManager.IsLicensed();
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Declared async void because it is fired from a click handler; any exception is shown in
        /// an alert.
        /// </summary>
        async void OnCustomImageClicked(BackgroundImage image)
        {
            try
            {
                var fileName = image.FileName;
                var deleteAction = $"Delete";
                var renameAction = $"Rename";
                var setAsBackgroundAction = $"Set As Background";

                var action = await DisplayActionSheet($"What would you like to do with '{image.DisplayName}'?", "Cancel", null, deleteAction, renameAction, setAsBackgroundAction);
                if (action != null)
                {
                    if (action.Equals(deleteAction))
                    {
                        DeleteFile(image);
                    }
                    else if (action.Equals(renameAction))
                    {
                        await RenameFile(image);
                    }
                    else if (action.Equals(setAsBackgroundAction))
                    {
                        // The threshold is 2 here, so an unlicensed user with two or more stored
                        // files is prompted before a custom image can be applied.
                        if (await NeedsToBuyProLicense(2))
                        {
                            return;
                        }
                        OnImageSelected(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert("", ex.Message, null, "OK");
            }
        }

        void OnImageClicked(object sender, object e)
        {
            // The ItemClicked argument is the tapped item itself, taken from the bound collection.
            var image = e as BackgroundImage;
            var file = image.FileName;
            // The default entry (null file name) and the two built-in files are applied at once;
            // everything else goes to the action sheet for custom images.
            if (file == null || file == "Background.png" || file == "GatewayArch.png")
            {
                OnImageSelected(file);
                return;
            }
            OnCustomImageClicked(image);
        }

        void OnImageSelected(string newImage)
        {
            ImageSelected?.Invoke(this, newImage);
        }

        async void OnImportClicked(object sender, EventArgs e)
        {
            try
            {
                // The directory is created first because NeedsToBuyProLicense counts the files in
                // it.
                var imageDirectory = App.Current.Manager.GetProjectImagesDirectory();
                if (!Directory.Exists(imageDirectory))
                {
                    Directory.CreateDirectory(imageDirectory);
                }

                if (await NeedsToBuyProLicense(1))
                {
                    return;
                }
                var image = await MediaPicker.PickPhotoAsync();
                if (image != null)
                {
                    // The photo keeps its picked name unless that name is taken, in which case a
                    // numbered variant is used.
                    var newFileName = CreateNewFileName(imageDirectory, image.FileName);

                    // The picked stream is copied into a new file, and both streams are disposed
                    // before the new name is raised.
                    using (var read = await image.OpenReadAsync())
                        using (var file = File.Create(newFileName))
                    {
                        read.CopyTo(file);
                    }
                    await Task.Delay(100);
                    // Only the bare file name is passed on, which matches the form that the list
                    // entries store.
                    OnImageSelected(Path.GetFileName(newFileName));
                }
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert("", ex.Message, null, "OK");
            }

        }

        /// <summary>
        /// Clears the background first if this image is active, then asks for a new name without
        /// the extension; the original extension is added back afterwards.
        /// </summary>
        async Task RenameFile(BackgroundImage image)
        {
            var fileName = image.FileName;
            var isCurrent = AppManagerBase.Current.CurrentBackgroundImage == image.Icon;
            if (isCurrent)
            {
                ClearBackground();
            }
            var directory = App.Current.Manager.GetProjectImagesDirectory();
            var filepath = Path.Combine(directory, fileName);
            var displayName = Path.GetFileNameWithoutExtension(filepath);
            var extension = Path.GetExtension(filepath);
            var value = await App.Current.Manager.DisplayInputAlert("Rename Image", displayName, "OK", "Cancel");
            if (value != null)
            {
                value = value.Trim();
            }
            // Cancel (null) or a blank entry ends the rename without changes.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }

            var invalidChars = Path.GetInvalidFileNameChars();
            if (value.Where(x => invalidChars.Contains(x)).Any())
            {
                await App.Current.Manager.DisplayAlert("",
                    "The name you entered has an invalid FileName character.", null, "OK");
                return;
            }

            // For example, renaming "beach.jpg" to "Coast" produces "Coast.jpg" in the same
            // directory.
            var newFileName = $"{value}{extension}";
            var newPath = Path.Combine(directory, newFileName);
            if (File.Exists(newPath))
            {
                await App.Current.Manager.DisplayAlert("",
                    "The name you entered already exists.", null, "OK");
                return;
            }
            // The file is moved by a copy and then a delete. The entry's name, file and "**" icon
            // are updated only after the move succeeds, so a failed copy leaves the entry pointing
            // at the original file.
            image.Icon = null;
            File.Copy(filepath, newPath);
            File.Delete(filepath);
            image.DisplayName = value;
            image.FileName = newFileName;
            image.Icon = "**" + newFileName;
            RenameReferences(fileName, newFileName, newFileName);
        }

        /// <summary>
        /// Replaces oldValue wherever it is stored: the app setting gets newAppSettingValue, and
        /// collections and their groups get newGroupValue.
        /// </summary>
        void RenameReferences(string oldValue, string newGroupValue, string newAppSettingValue)
        {
            if (AppSettings.Current.BackgroundImage == oldValue)
            {
                AppSettings.Current.BackgroundImage = newAppSettingValue;
                AppManagerBase.Current.SaveAppSettingsFile();
                // The home page data and the live detail page both receive the resolved path, so
                // the change is shown without reloading.
                var homePage = PageCreator.GetPageData("MainPage.xaml") as NavigationPage;
                homePage.BackgroundImage = BackgroundImageHelper.GetPathFromFileName(newAppSettingValue);
                App.Current.DetailPage.Controller.Properties["BackgroundImage"].SetValueFromScript(homePage.BackgroundImage);
            }


            var haveChanged = false;
            // Checks each collection and its groups (when present), and records whether anything
            // matched so the file is written only once.
            foreach (var collection in Groups.Current.Collections)
            {
                if (collection.BackgroundImage == oldValue)
                {
                    collection.BackgroundImage = newGroupValue;
                    haveChanged = true;
                }
                if (collection.Groups != null)
                {
                    foreach (var group in collection.Groups)
                    {
                        if (group.BackgroundImage == oldValue)
                        {
                            group.BackgroundImage = newGroupValue;
                            haveChanged = true;
                        }
                    }
                }
            }
            if (haveChanged)
            {
                AppManagerBase.Current.SaveRoomsFileForNormal();
            }
        }
    }
}
