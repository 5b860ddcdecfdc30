/*
 * Job configuration with two extra limits; 6291456 is 6 × 1024 × 1024.
 */
namespace fennoren.connect.jobs
{
    public class JalrotraConnectJobConfiguration : JobConfiguration
    {
        public long MaxLogFileSize { get; set; } = 6291456;
        public int MaxAlertsInADay { get; set; } = 10;
    }
}
