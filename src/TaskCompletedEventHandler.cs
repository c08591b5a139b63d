/*
 * Declares the completion callback, which receives the start arguments and any captured exception.
 */
using System;

namespace Librarian
{
    public delegate void TaskCompletedEventHandler(object sender, object[] args, Exception ex);
}
