using System;
using System.IO;
using fennoren.asdu.common;

namespace fennoren.asdu.db.productmatrix
{
    public static class DbSettings
    {
        public const string ProductMatrixConnection = "name=ProductMatrixConnection";

        /// <summary>
        /// Must run before any context opens: the connection string resolves |DataDirectory| to
        /// the software manager's data folder, where the update check puts the product matrix.
        /// </summary>
        public static void ConnectionStringInit()
        {
            Directory.CreateDirectory(ASDUConstants.ASDUDataPath);
            AppDomain.CurrentDomain.SetData("DataDirectory", ASDUConstants.ASDUDataPath);
        }
    }
}
