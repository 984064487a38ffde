/*
 * Lets an object report that it has closed, through a standard EventHandler event.
 */
using System;

namespace RentaRa.Common.Dialogs
{
    public interface IClosable
    {
        event EventHandler Closed;
    }
}
