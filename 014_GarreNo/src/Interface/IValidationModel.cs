/*
 * Internal contract that exposes a model's validation results as a non-generic collection.
 */
using System.Collections;

namespace GarreNo.Interface
{
    interface IValidationModel
    {
        ICollection ValidationResults { get; }
    }
}
