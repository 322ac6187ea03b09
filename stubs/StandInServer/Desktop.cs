using System;
using System.Collections.Generic;
using System.Drawing;

namespace StandInServer
{
    /// <summary>
    /// Part of the stand-in for the remote computer.
    /// What the channels share: the desktop picture, the session state and the last input events.
    /// </summary>
    class Desktop
    {
        public readonly int Width, Height;
        public string User, Password;
        /// <summary>Set by a successful PerformRemoteLogin; the probe answers 1 from then on.</summary>
        public volatile bool LoggedIn;
        /// <summary>Set by the client's suspend event: nothing is sent until resume.</summary>
        public volatile bool Suspended;
        /// <summary>Set by the client's full-update request: the next update is the whole desktop.</summary>
        public volatile bool FullUpdateRequested;
        /// <summary>Last pointer position the client sent, in desktop pixels.</summary>
        public volatile int PointerX, PointerY;

        private readonly List<string> lastEvents = new List<string>();

        public Desktop(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Logs an event, one a line, and keeps the last ones for the picture.</summary>
        public void AddEvent(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
            lock (lastEvents)
            {
                lastEvents.Add(text);
                if (lastEvents.Count > 10)
                    lastEvents.RemoveAt(0);
            }
        }

        /// <summary>Draws the desktop: the time and the last events received.</summary>
        public Bitmap Render()
        {
            Bitmap picture = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(picture))
            using (Font font = new Font(FontFamily.GenericSansSerif, 14))
            {
                g.Clear(Color.SteelBlue);
                g.DrawString("Stand-in server " + DateTime.Now.ToString("HH:mm:ss"), font, Brushes.White, 20, 20);
                lock (lastEvents)
                {
                    for (int i = 0; i < lastEvents.Count; i++)
                        g.DrawString(lastEvents[i], font, Brushes.White, 20, 60 + i * 24);
                }
            }
            return picture;
        }
    }
}
