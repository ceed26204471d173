using AlveMex.AutoGen;
using AlveMex.Data;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

namespace AlveMex.App
{
    internal static partial class DeviceManager
    {
        /// <summary>
        /// Makes a plugin source from plugin code: its settings are edited, then the code is saved
        /// as Scripts/&lt;name&gt;.plugin and the source is added. Returns null when not saved.
        /// </summary>
        public static async Task<Data.Plugin> ImportPluginAsync(string json)
        {
            var plugin = new Data.Plugin();
            var editor = new Communication.Plugin(plugin, json);

            editor.ValidateEngine();

            var name = editor.GetPluginName();

            if (string.IsNullOrEmpty(name))
            {
                name = "Plugin";
            }

            plugin.Name = NameGenerator.GenerateDeviceSourceName(name);
            plugin.DisplayName = name;
            plugin.FileName = Path.GetFileName(name + ".plugin");
            plugin.Settings = new ObservableCollection<PluginSetting>();

            var items = editor.GetDefaultSettings();

            if (items is object)
            {
                foreach (var item in items)
                {
                    plugin.Settings.Add(
                        new PluginSetting
                        {
                            Name = item.Key,
                            Value = item.Value?.ToString()
                        });
                }
            }

            var result = await AppManagerBase.Current.ShowEditor(
                new Communication.BaseSourceEditor(editor),
                new EditorOptions
                {
                    IsNameEntryVisible = false,
                    IsDeleteButtonVisible = false
                });

            var okay = result == EditorResult.Save;

            if (okay)
            {
                var folder = ((IAppManager)AppManagerBase.Current).GetProjectPath();

                var plugins = Path.Combine(
                    folder,
                    "Scripts", plugin.FileName);

                if (File.Exists(plugins))
                {
                    if (await AppManagerBase.Current.DisplayAlert(
                        null,
                        "The file '" + plugin.FileName + "' already exists in the Scripts folder. Would you like to replace it with the new one you've provided?\n\n" +
                        "Plugin instances in the Devices folder can share the same '.plugin' file.",
                        "Yes",
                        "No"
                        ) == true)
                    {
                        File.WriteAllText(plugins, json);
                    }
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(plugins));
                    File.WriteAllText(plugins, json);
                }

                App.CommService.AddNewDevice(editor);

                return plugin;
            }

            return null;
        }
    }
}
