// Replaces Seagull.BtSystem.Support.BarTenderLicensingRegistryInfo (plain stand-in): the suite's
// licensing information is not kept, so there is nothing to refresh.
namespace Seagull.BtSystem.Support
{
    public static class BarTenderLicensingRegistryInfo
    {
        public static void Refresh()
        {
        }
    }
}
