using System;

namespace fennoren.common.AppData
{
    /// <summary>
    /// Notice about one product's app-data folder.
    /// </summary>
    public class AppDataEvent : EventArgs
    {
        public Guid ProductId { get; }

        public AppDataEvent(Guid productId)
        {
            ProductId = productId;
        }
    }
}
