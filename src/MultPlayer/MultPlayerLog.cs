/*
 * Writes a line tagged "[MultPlayer]" with local time to the millisecond, as in "[MultPlayer]
 * 14:03:07.125 text", to standard console output.
 */
using CloudInteractive;
using CloudInteractive.XRLinkSDK;
using UnityEngine;

namespace MultPlayer
{
    public class MultPlayerLog
    {

        public static void log(object context)
        {
            string time = System.DateTime.Now.ToString("HH:mm:ss.fff");
            System.Console.WriteLine("[MultPlayer] " + time + " " + context.ToString());
        }
    }
}
