using fennoren.asdu.db.productmatrix.model;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace fennoren.asdu.dataservice
{
    /// <summary>
    /// GetProductLines is public on the class but not on this contract, so service clients cannot
    /// call it.
    /// </summary>
    [ServiceContract]
    public interface IProductMatrixService
    {
        /// <summary>
        /// select all system definitions
        /// </summary>
        [OperationContract]
        IReadOnlyCollection<SystemDefinition> GetSystemDefinitions();

        /// <summary>
        /// select specified component version
        /// </summary>
        [OperationContract]
        ComponentVersion SelectComponentVersion(Guid id, string version);

        /// <summary>
        /// select latest component version
        /// </summary>
        [OperationContract]
        ComponentVersion SelectLastestComponentVersion(Guid id);
    }
}
