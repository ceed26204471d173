/*
 * Keeps a process-wide list of recent file paths, newest first, in a static observable collection
 * that bound views can watch; the cap defaults to seven. LoadFromSettings fills the list from the
 * saved MRU string collection, AddEntry and RemoveEntry edit it, and SaveSettings writes the paths
 * back. Run LoadFromSettings first: it creates a missing MRUList, and SaveSettings clears that
 * list without a null check.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlveMex.Designer.Properties;

namespace App.Converters {
    public sealed class RecentFileList {
        private static int maxCount;

        private static System.Collections.ObjectModel.ObservableCollection<RecentFileEntry> entries;

        static RecentFileList() {
            SetMaxCount(7);
            Entries = new System.Collections.ObjectModel.ObservableCollection<RecentFileEntry>();
        }

        public RecentFileList() {
        }

        public static int GetMaxCount() {
            return maxCount;
        }

        public static void SetMaxCount(int a) {
            maxCount = a;
        }

        public static System.Collections.ObjectModel.ObservableCollection<RecentFileEntry> Entries {
            get {
                return entries;
            }
            set {
                entries = value;
            }
        }

        public static void RemoveEntry(string path) {
            // The path match uses ordinal, case-sensitive equality, so two paths that differ only
            // by case are separate entries.
            var item = Entries.Where(p => p.Path == path).FirstOrDefault();
            if (item != null) {
                Entries.Remove(item);
            }
        }

        public static void AddEntry(string path) {
            // A path that is already listed is moved to the front rather than added a second time.
            var item = Entries.Where(p => p.Path == path).FirstOrDefault();
            if (item == null) {
                item = new RecentFileEntry();
                item.Path = path;
            } else {
                Entries.Remove(item);
            }
            Entries.Insert(0, item);
            if (Entries.Count > GetMaxCount()) {
                // Trims from the end down to the cap, so the oldest entries go first; with a cap
                // of 7 and 8 entries, index 7 is removed. The i >= 0 test stops RemoveAt(-1) when
                // the cap is negative.
                for (int i = Entries.Count - 1; i >= GetMaxCount() && i >= 0; i--) {
                    Entries.RemoveAt(i);
                }
            }
            // Renumbers from 1 so that each Number matches its position. RemoveEntry does not
            // renumber, so numbers can have gaps until the next AddEntry.
            for (int n = 0; n <= Entries.Count - 1; n++) {
                Entries[n].Number = n + 1;
            }

        }

        public static void LoadFromSettings() {
            if (Settings.Default.MRUList == null) {
                Settings.Default.MRUList = new System.Collections.Specialized.StringCollection();
            } else {
                var list = Settings.Default.MRUList;
                for (int i = 0; i <= list.Count - 1; i++) {
                    var item = new RecentFileEntry(); 
                    item.Path = list[i];
                    // Numbers follow the saved order starting at 1. This path neither applies the
                    // cap nor clears earlier entries, so a second call duplicates the whole list.
                    item.Number = i + 1;
                    Entries.Add(item);
                }
            }
        }

        public static void SaveSettings() {
            // Clearing and then re-adding keeps the saved order equal to the list order.
            // Settings.Default.Save is not called here, so nothing is written to disk by this
            // method.
            Settings.Default.MRUList.Clear();
            foreach (var i in Entries) {
                Settings.Default.MRUList.Add(i.Path);
            }
        }
    }
}
