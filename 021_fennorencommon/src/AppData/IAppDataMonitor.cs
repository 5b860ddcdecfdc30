/*
 * Contract for a source of product schedule registrations, raising add, remove and change events
 * between Start and Stop.
 */
using System;

namespace fennoren.common.AppData
{
    public interface IAppDataMonitor
    {
        event EventHandler<AppDataScheduleEvent> RegistrationAdd;
        event EventHandler<AppDataEvent> RegistrationRemove;
        event EventHandler<AppDataScheduleEvent> RegistrationChanged;

        void Start();
        void Stop();
    }
}
