// Stand-in for the licence and update server client, which can't be had here.
// It always refuses: no activation, no login, blacklisted, no product update.
using System;
using System.Net;

namespace MELRALOR.NETWORK
{
    public static class Server
    {
        public class Product
        {
            public double Version { get; set; }
            public string UpdateURL { get; set; }
        }

        public static string GetIP()
        {
            return IPAddress.Loopback.ToString();
        }

        public static bool IsBlackListed(string User, string IP)
        {
            return true;
        }

        public static bool LogInWELVANOR(string User, string Year, string Status, string EndDate, double Version, string ID, string IP, string Addins)
        {
            return false;
        }

        public static string GetWELVANORPerpetualActivationKeyID(string Key, string Year)
        {
            return "";
        }

        public static (string, DateTime?) GetWELVANORSubscriptionActivation(string Key)
        {
            return (null, null);
        }

        public static void UnSub(string ID, DateTime EndDate)
        {
        }

        public static Product GetProduct(string Name)
        {
            return null;
        }
    }
}
