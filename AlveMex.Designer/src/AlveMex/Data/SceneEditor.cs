/*
 * Configures the base editor for a new scene. It presets the icon and the tile and details
 * templates, shows the name, display name and icon, and refuses to save without a display name.
 * Names are checked against the caller's current names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Data
{
    class SceneEditor : DefaultEditor
    {
        private IEnumerable<string> _currentNames;
        public override string Title => "Scene";
        private CollectionForEditor _icons = new CollectionForEditor();

        public SceneEditor(Scene scene, IEnumerable<string> currentNames) : base(scene)
        {
            // These three presets run on every construction and replace any values the scene
            // already had; only the icon stays editable afterwards.
            scene.Icon = "Play";
            scene.TileTemplate = "SceneTile.xaml";
            scene.DetailsTemplate = "SceneDetails.xaml";
            _currentNames = currentNames;
            _icons.AddRange(AppViewModel.Current.GetAvailableIcons().Select(x => new CollectionForEditorItem(x, x, null)));
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            if (propertyName == "Name" || propertyName == "DisplayName" || propertyName == "Icon")
                return true;
            return false;
        }

        public override CollectionForEditor? GetItemsSource(string propertyName)
        {
            if (propertyName == "Icon")
                return _icons;
            return null;
        }

        public override Task<bool> Save(CancellationToken cancellationToken)
        {
            // A null or empty display name throws before base.Save is called.
            if (string.IsNullOrEmpty(((Scene)EditObject).DisplayName))
            {
                throw new Exception("Display Name cannot be empty.");
            }
            return base.Save(cancellationToken);
        }

        public override bool ValidateName(string name)
        {
            return !_currentNames.Contains(name);
        }
    }
}
