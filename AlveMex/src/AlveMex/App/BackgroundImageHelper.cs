/*
 * Works out which background image to use and whether any background other than "Background.png"
 * is set. The root image comes from the current app settings, and a group's default comes from the
 * first collection that contains it. In auto-gen mode, GetPathFromFileName adds a "**" prefix to
 * file names; ImageSourceCreator.CreateProjectImage reads that prefix to choose where to load the
 * file from.
 */
using AlveMex.Data;
using System;
using System.Linq;

namespace AlveMex.App
{
    static class BackgroundImageHelper
    {
        public static string RootBackgroundImage => AppSettings.Current?.BackgroundImage;

        public static string GetPathFromFileName(string fileName)
        {
            if (App.Current.Manager.IsAutoGen && !String.IsNullOrEmpty(fileName))
            {
                // These two names stay unprefixed so they still load from the bundled auto-gen
                // assets. Any other name gets the prefix, so "Kitchen.jpg" becomes "**Kitchen.jpg"
                // and loads from the project images folder.
                if (fileName == "Background.png" || fileName == "GatewayArch.png")
                    return fileName;
                return "**" + fileName;
            }
            return fileName;
        }

        public static string GetDefaultBackgroundImage(object obj)
        {
            var group = obj as Group;
            if(group != null)
            {
                // If the owning collection has no background of its own, or no collection holds
                // the group, the root image is used.
                var groupCollection = Groups.Current.Collections.Where(x => x.Groups.Contains(group)).FirstOrDefault();
                if (groupCollection != null && !String.IsNullOrEmpty(groupCollection.BackgroundImage))
                    return groupCollection.BackgroundImage;
            }
            return RootBackgroundImage;
        }

        public static bool UsingBackgroundImages()
        {
            return UsingBackgroundImages(RootBackgroundImage);
        }

        /// <summary>
        /// A null default also returns true here, because null is not equal to "Background.png".
        /// Otherwise it returns true at the first collection or room with a non-empty background
        /// other than "Background.png".
        /// </summary>
        public static bool UsingBackgroundImages(string defaultBackgroundImage)
        {
            //If default background is not "Background.png" then we already know we are using a background
            if (defaultBackgroundImage != "Background.png")
                return true;

            foreach (var group in Groups.Current.Collections)
            {
                if (!String.IsNullOrEmpty(group.BackgroundImage) && group.BackgroundImage != "Background.png")
                    return true;

                if (group.Groups != null)
                {
                    foreach (var room in group.Groups)
                    {
                        if (!String.IsNullOrEmpty(room.BackgroundImage) && room.BackgroundImage != "Background.png")
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
