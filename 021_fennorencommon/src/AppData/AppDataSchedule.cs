/*
 * Shape of schedule.json, where the JSON "schedule" field maps to CronSchedule.
 */
using Newtonsoft.Json;

namespace fennoren.common.AppData
{
    class AppDataSchedule
    {
        [JsonProperty("schedule")]
        public string CronSchedule { get; set; }
    }
}
