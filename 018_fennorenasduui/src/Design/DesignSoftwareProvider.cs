/*
 * Supplies six fixed sample software entries and makes every other ISoftwareProvider action an
 * empty method. Each GetSoftware call builds a fresh collection, so changes to one result never
 * appear in the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using fennoren.asdu.common.Enums;
using System.Collections.ObjectModel;
using fennoren.asdu.ui.Model;

namespace fennoren.asdu.ui.Design
{
    public class DesignSoftwareProvider : ISoftwareProvider
    {
        /// <summary>
        /// Placeholder text shared by every sample entry, assigned to FindOutMoreContent.
        /// </summary>
        private const string FindOutMore = @"Could be HTML, XAML, RTF, MD...";
        private const string ReleaseNotes = @"Best release yet!";


        public EventHandler<string> PackageStatusEventHandler { get; set; }
        public IEnumerable<SoftwareModel> GetSoftware()
        {
            // Each entry gets a null constructor argument. Three entries are Updatable, including
            // the one titled "Installed", and one each is Downloadable, Downloaded and
            // UpdatesAvailable.
            return new ObservableCollection<SoftwareModel>
            {
                new SoftwareModel(null) {Title = "Awesome", Description = "This SoftwareViewModel is awesome!", ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore, State = SoftwareStates.Updatable},
                new SoftwareModel(null) {Title = "Cool", Description = "This SoftwareViewModel is cool!", ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore, State = SoftwareStates.Updatable},
                new SoftwareModel(null) {Title = "Eh", Description = "Take it or leave it!", ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore, State = SoftwareStates.Downloadable},
                new SoftwareModel(null) {Title = "Installed", Description = "I'm installed!", State = SoftwareStates.Updatable, ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore},
                new SoftwareModel(null) {Title = "Downloaded", Description = "I'm Downloaded!", State = SoftwareStates.Downloaded, ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore},
                new SoftwareModel(null) {Title = "GotUpdates", Description = "I got updates!", State = SoftwareStates.UpdatesAvailable, ReleaseNotes = ReleaseNotes, FindOutMoreContent = FindOutMore}
            };
        }

        public EventHandler<SoftwareListUpdateEventArg> SoftwareUpdatedEventHandler { get; set; }
        /// <summary>
        /// Empty, like the action methods below, so SoftwareUpdatedEventHandler and
        /// PackageStatusEventHandler are never invoked by this class.
        /// </summary>
        public void CheckForUpdates(bool waitOnResponse)
        {
        }

        public void BeginSoftwareAction(Guid componentId, string componentVersion, SoftwareTaskTypes actionType)
        {
        }

        public void CancelSoftwareAction(Guid actionId)
        {
        }

        public bool SendNotifications { get; set; }

        public void UpdateCheckForPackageInstall()
        {
        }

        public void CheckForInstallChanges()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Set to true by its initializer and get-only, so the provider always reports itself
        /// available; PropertyChanged is never raised.
        /// </summary>
        public bool IsAvailable { get; } = true;
    }
}
