/*
 * Holds a component id and a version as a filter value.
 */
using System;

namespace fennoren.asdu.ui.ViewModel.Configuration
{
    public class EventViewerFilter
    {
        public Guid ComponentId { get; set; }
        public string Version { get; set; }

    }
}
