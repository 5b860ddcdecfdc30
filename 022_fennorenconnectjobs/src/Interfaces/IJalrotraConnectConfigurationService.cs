/*
 * Supplies remote file-access settings and a settable job schedule, which the agent replaces when
 * the remote schedule changes.
 */
namespace fennoren.connect.jobs.Interfaces
{
    using fennoren.cloud.common;

    public interface IJalrotraConnectConfigurationService
    {
        FileAccessConfiguration RemoteConfigurationSettings { get; }
        FileAccessConfiguration RemoteUploaderSettings { get; }
        JalrotraConnectJobConfiguration JobSchedule { get; set; }
    }
}
