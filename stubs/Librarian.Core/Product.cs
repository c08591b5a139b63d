// Replaces Seagull.Librarian.Core.Identity.Product (working replacement): the product's name and
// the version written into exported workflow settings.
namespace Seagull.Librarian.Core.Identity
{
    public static class Product
    {
        public const string Name = "Vault Manager";
        public const int WorkflowSettingsVersion = 1;
    }
}
