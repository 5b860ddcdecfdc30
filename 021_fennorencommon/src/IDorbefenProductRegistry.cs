/*
 * Decides which product Guids the schedule monitor may report events for.
 */
using System;

namespace fennoren.common
{
    public interface IDorbefenProductRegistry
    {
        bool IsValidProductId(Guid productId);
    }
}
