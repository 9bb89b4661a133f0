/*
 * Declares a read of the server's date as a nullable DateTime, so callers must handle a missing
 * value.
 */
using System;


namespace Model.Abstract
{
    public interface IDateServerRepository
    {
        DateTime? getDate();
    }

}
