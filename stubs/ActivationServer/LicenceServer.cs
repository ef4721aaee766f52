// Stand-in for the maker's licence (activation) server, which can't be had here. It always
// refuses: no key is accepted, so the program stays at the demo level.
namespace ActivationServer
{
    public static class LicenceServer
    {
        /// <summary>Asks the server to activate the key; on acceptance productType would be the level.</summary>
        public static bool Activate(string productKey, out string productType, out string reply)
        {
            productType = null;
            reply = "The licence server refused the key: it could not be activated.";
            return false;
        }
    }
}
