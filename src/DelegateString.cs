/*
 * Declares delegate types for methods taking one string or no arguments.
 */
using System.Windows.Forms;

namespace Librarian
{
   internal delegate void DelegateString(string s);
   internal delegate void DelegateVoid();
}
