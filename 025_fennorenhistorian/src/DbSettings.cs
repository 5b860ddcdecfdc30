using System;
using System.IO;
using fennoren.asdu.common;

namespace fennoren.historian
{
    public static class DbSettings
    {
        public const string HistorianConnection = "name=HistorianConnection";

        /// <summary>
        /// Must run before any context opens, since the connection string resolves against the
        /// DataDirectory set here.
        /// </summary>
        public static void ConnectionStringInit()
        {
            // Creates the data folder if absent, so the database file has somewhere to live.
            Directory.CreateDirectory(ASDUConstants.ASDUDataPath);
            AppDomain.CurrentDomain.SetData("DataDirectory", ASDUConstants.ASDUDataPath);
        }
    }
}
