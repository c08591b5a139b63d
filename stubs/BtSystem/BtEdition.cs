// Replaces Seagull.BtSystem.Support.BtEdition (working replacement): the editions the program
// tells apart.
namespace Seagull.BtSystem.Support
{
    public enum BtEdition
    {
        None,
        Express,
        Trial,
        EnterpriseAutomation
    }
}
