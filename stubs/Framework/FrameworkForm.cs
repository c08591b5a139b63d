// Replaces Seagull.Framework.Controls.FrameworkForm (working replacement): the base class of the
// program's windows. It adds nothing to Form; in particular it has no member named VisualTheme,
// which would hide the enum of that name from the derived forms.
using System.Windows.Forms;

namespace Seagull.Framework.Controls
{
    public class FrameworkForm : Form
    {
    }
}
