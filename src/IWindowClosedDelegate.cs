/*
 * Requires implementers to expose one Closed event of the standard EventHandler type.
 */
using System;

namespace rubik
{
    interface IWindowClosedDelegate
    {
        event EventHandler Closed;
    }
}
