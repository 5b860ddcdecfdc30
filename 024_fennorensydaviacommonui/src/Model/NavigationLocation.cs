using System;
namespace fennoren.sydavia.common.ui.Model
{
    /// <summary>
    ///     Tree item for navigation.
    /// </summary>
    /// <seealso cref="NavigationLocation" />
    public class NavigationLocation
    {
        /// <summary>
        ///     Instantiates the navigaiton item.
        /// </summary>
        /// <param name="key">The source key.</param>
        /// <param name="uri">The source uri.</param>
        /// <param name="localizedName">The name of the tree item.</param>
        /// <param name="icon">The icon.</param>
        public NavigationLocation(string key, Uri uri, string localizedName, string icon = "")
        {
            // Values are stored as given and none is checked, so key, uri and name may be null.
            // Icon defaults to an empty string rather than null.
            this.LocalizedName = localizedName;
            this.SourceUri = uri;
            this.SourceKey = key;
            this.Icon = icon;
        }

        /// <summary>
        ///     Gets the source key.
        /// </summary>
        /// <value>
        ///     The source key.
        /// </value>
        public string SourceKey { get; }

        /// <summary>
        ///     Gets the source URI.
        /// </summary>
        /// <value>
        ///     The source URI.
        /// </value>
        public Uri SourceUri { get; }

        /// <summary>
        ///     Gets the localized name.
        /// </summary>
        /// <value>
        ///     The localized name.
        /// </value>
        public string LocalizedName { get; }

        /// <summary>
        ///     Gets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public string Icon { get; }
    }
}
