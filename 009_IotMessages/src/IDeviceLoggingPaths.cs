/*
 * Declares how device log, staging, archive and alert file locations are built from product id,
 * serial number and date, and how the date and serial number are recovered from a log file path.
 */
using System;

namespace IotMessages
{
    public interface IDeviceLoggingPaths
    {
        string GetLoggingFolderPath(Guid productId);
        string GetLoggingFilePath(Guid productId, DateTime logDate, string serialNum);
        DateAndSerNum GetDateAndSerialNumberFromFilePath(string filename);
        string GetStagingFolderPath(Guid productId);
        string GetArchiveFolderPath(Guid productId);
        string GetArchiveFolderPath(Guid productId, string serNum, DateTime logDate);
        string GetArchiveFolderPath(Guid productId, string serNum, int year);
        string GetAlertsFolderPath(Guid productId);
        string GetAlertFilePath(Guid productId, Guid alertId, string serialNum);
    }
}
