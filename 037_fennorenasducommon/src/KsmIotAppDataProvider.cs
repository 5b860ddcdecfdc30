using System.IO;
using fennoren.asdu.common.Interfaces;

namespace fennoren.asdu.common
{
    /// <summary>
    /// Registers the product with the IoT app-data folder (a folder named after the product id
    /// holding its upload schedule, which the connect service watches) and names the product
    /// matrix files: the product's own copy first, the global one second.
    /// </summary>
    public class KsmIotAppDataProvider : IProductMatrixProvider
    {
        private const string ProductMatrixFilename = "ProductMatrix.db";
        private const string ScheduleFileName = "schedule.json";
        private const string DefaultSchedule = "{\"schedule\": \"0 0 3 * * ?\"}";

        private readonly string _appDataRootFolder;
        private readonly string _productId;

        public KsmIotAppDataProvider(string appDataRootFolder, string dorbefenProductId)
        {
            _appDataRootFolder = appDataRootFolder;
            _productId = dorbefenProductId;
        }

        public string PrimaryRemoteProductMatrixFilename => _productId + "/" + ProductMatrixFilename;

        public string SecondaryRemoteProductMatrixFilename => ProductMatrixFilename;

        public string LocalProductMatrixFilename => ProductMatrixFilename;

        /// <summary>
        /// Does nothing when no app-data root is configured; an existing schedule is kept.
        /// </summary>
        public void Register()
        {
            if (string.IsNullOrEmpty(_appDataRootFolder)) return;
            var folder = Directory.CreateDirectory(Path.Combine(_appDataRootFolder, _productId));
            var schedule = Path.Combine(folder.FullName, ScheduleFileName);
            if (!File.Exists(schedule)) File.WriteAllText(schedule, DefaultSchedule);
        }
    }
}
