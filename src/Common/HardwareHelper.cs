using System.Net.NetworkInformation;

namespace Evritra.IdeaLife.Common
{
    /// <summary>
    /// Reads this machine's hardware.
    /// </summary>
    public static class HardwareHelper
    {
        /// <summary>
        /// Gets the MAC of the first working network card, or an empty string when there is none.
        /// </summary>
        public static string GetLocalMac()
        {
            foreach (NetworkInterface card in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (card.OperationalStatus == OperationalStatus.Up && card.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return card.GetPhysicalAddress().ToString();
                }
            }
            return string.Empty;
        }
    }
}
