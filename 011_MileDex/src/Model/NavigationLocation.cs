namespace MileDex.Model
{
    /// <summary>
    ///     Tab item for navigation: the page key and the name shown for it.
    /// </summary>
    public class NavigationLocation
    {
        public NavigationLocation(string key, string localizedName, string icon = "")
        {
            LocalizedName = localizedName;
            SourceKey = key;
            Icon = icon;
        }

        public string SourceKey { get; }

        public string LocalizedName { get; }

        public string Icon { get; }
    }
}
