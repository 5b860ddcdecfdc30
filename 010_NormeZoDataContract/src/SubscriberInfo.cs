/*
 * Describes one subscriber: sender name, numeric ID, and connect and disconnect times, plus a
 * one-line display string.
 */
using System;
using Newtonsoft.Json;

namespace NormeZo.DataContract
{
    public class SubscriberInfo
    {
        public string Sender;
        public int SubscriberID;
        /// <summary>
        /// Hashes by SubscriberID only; Equals is not overridden, so equality is still by
        /// reference.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SubscriberID;
        }
        public DateTime ConnectedDate { get; set; }
        public DateTime? DisconnectedDateTime { get; set; }

        [JsonIgnore]
        public string DisplayInfo
        {
            get
            {
                // Uses a 24-hour clock, the same pattern as Global.DefaultDateTimeFormat.
                return $"{this.ConnectedDate.ToString("dd/MM/yy HH:mm:ss.fffff")}: {this.Sender} - {this.SubscriberID}";
            }
        }
    }
}
