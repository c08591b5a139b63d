// Replaces BtSystem.Services.Storage (working replacement): the name of the product's root key,
// under which RegistryUtility keeps the user's settings.
namespace BtSystem.Services
{
    public static class Storage
    {
        public static class Registry
        {
            public const string RootName = "Librarian";
        }
    }
}
