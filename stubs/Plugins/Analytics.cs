// Stand-in for the Google Analytics plug-in (SA.Analytics.Google.Manager and its client): plain,
// each hit is printed to the console.
using System;

namespace SA.Analytics.Google
{
    public static class Manager
    {
        public static Client Client { get; } = new Client();

        public static void StartTracking()
        {
            Console.WriteLine("[analytics] start tracking");
        }
    }

    public class Client
    {
        public void SendScreenHit(string screenName)
        {
            Console.WriteLine("[analytics] screen: " + screenName);
        }

        public void SendSocialHit(string action, string network, string target)
        {
            Console.WriteLine("[analytics] social: " + action + " " + network + " " + target);
        }

        public void EndSession()
        {
            Console.WriteLine("[analytics] end session");
        }
    }
}
