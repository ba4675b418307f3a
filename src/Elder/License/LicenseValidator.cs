using System.Net;
using Elder.Core;
using Elder.Core.Network;

namespace Elder.License
{
    /// <summary>
    /// Asks the licence server named in the settings about a key.
    /// </summary>
    public static class LicenseValidator
    {
        /// <summary>
        /// Sends the key and the machine id; true only when the server accepts them (a success
        /// status). A refusal, or no server, is false.
        /// </summary>
        public static bool SendLicenseRequest(string key, string localId)
        {
            try
            {
                NetworkManager.PHP(GameManager.Instance.Settings.License_ServerUrl, key, localId);
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
