// Replaces the Seagull.Librarian.Identity type (working replacement): lets Identity.Product.Name be
// written where only Seagull.Librarian is imported, handing on to Seagull.Librarian.Core.Identity.Product.
namespace Seagull.Librarian
{
    public static class Identity
    {
        public static class Product
        {
            public static string Name { get { return Seagull.Librarian.Core.Identity.Product.Name; } }
        }
    }
}
