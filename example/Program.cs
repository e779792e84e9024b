// The start: boots the game on the stand-ins, logs a player in (a new device types the name given on
// the command line) and prints the home screen's labels.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string userName = args.Length > 0 ? args[0] : "Player1";
            Boot.Start();
            bool home = Boot.LogIn(userName);
            UserInfo user = GameController.api.user;
            Console.WriteLine(home ? "Home screen:" : "The home screen did not show.");
            Console.WriteLine("  name:  " + user.username.text);
            Console.WriteLine("  level: " + user.level.text);
            Console.WriteLine("  gem:   " + user.gem.text);
            Console.WriteLine("  gold:  " + user.gold.text);
            Console.WriteLine("  stone: " + user.stone.text);
            Console.WriteLine("  avatar: " + user.avatar.url);
            UnityHost.Quit();
            Boot.Server.Stop();
            return home ? 0 : 1;
        }
    }
}
