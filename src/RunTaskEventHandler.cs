/*
 * Declares the signature of the work handler that the background task runs with its start
 * arguments.
 */
namespace Librarian
{
    public delegate void RunTaskEventHandler(object sender, object[] args);
}
