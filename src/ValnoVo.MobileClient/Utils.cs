/*
 * Helpers for saving and loading lists through a persistence wrapper, for converting dates to and
 * from a stored long, for a human-readable "time ago" text, for a network check and for size
 * swapping. SerializeList runs the same steps for saving and loading, chosen by the saving flag,
 * so element names and order match in both directions. DateToLong and LongToDate map 0 and
 * DateTime.MinValue to each other as the "no date" marker, which DateFriendlyString shows as
 * never.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net;
using ValnoVo.Data;
using ValnoVo.MobileClient;
using System.Drawing;

namespace ValnoVo
{
    static class Utils
    {
        /// <summary>
        /// On save a null list is written as count 0; on load a count of 0 gives a null list, not
        /// an empty one. Each item sits in its own element named itemName plus its index, such as
        /// "Item0" and "Item1". If the outer element can't be opened, the list is left as it was.
        /// </summary>
        internal static void SerializeList<T>(string name, string itemName, bool saving, IPersistWrapper pers, ref List<T> items) where T : IPersistableWrapper, new()
        {
            if (!pers.OpenElement(name))
                return;

            int count = items == null ? 0 : items.Count;
            pers.Serialize("Count", ref count, 0);

            if (!saving)
            {
                if (count == 0)
                {
                    // The outer element is already open, so it must be closed before this early
                    // return.
                    items = null;
                    pers.CloseElement();
                    return;
                }
                items = new List<T>(count);
            }

            for (int i = 0; i < count; i++)
            {
                T item;
                if (saving)
                {
                    item = items[i];
                }
                else
                {
                    item = new T();
                    items.Add(item);
                }
                pers.OpenElement(itemName + i.ToString());
                item.Serialize(saving, pers);
                pers.CloseElement();
            }
            pers.CloseElement();
        }


        public static long DateToLong(DateTime date)
        {
            // MinValue becomes 0 so that "no date" survives the round trip, because ToFileTime
            // throws for dates before 1601.
            if (date == DateTime.MinValue)
                return 0;
            return date.ToFileTime();
        }

        public static DateTime LongToDate(long l)
        {
            if (l == 0)
                return DateTime.MinValue;
            return DateTime.FromFileTime(l);
        }

        public static string DateFriendlyString(DateTime date)
        {
            if (date == DateTime.MinValue)
                return Resources.Never;

            DateTime now = DateTime.Now;
            TimeSpan diff = now - date;

            string s;
            // On the same calendar day, elapsed seconds are shown whole in the largest unit that
            // fits, truncated; 7300 seconds gives q = 2 with the plural hour word.
            if (now.Year == date.Year && now.Month == date.Month && now.Day == date.Day)
            {
                int seconds = (int)diff.TotalSeconds;
                int q;
                if (seconds < 60)
                {
                    q = seconds;
                    s = (q == 1) ? Resources.Second : Resources.Seconds;
                }
                else if (seconds < 3600)
                {
                    q = seconds / 60;
                    s = (q == 1) ? Resources.Minute : Resources.Minutes;
                }
                else
                {
                    q = seconds / 3600;
                    s = (q == 1) ? Resources.Hour : Resources.Hours;
                }
                return string.Format(Resources.DateAgoMask, q, s);
            }
            else
            {
                string ss;
                // Other days within seven days show yesterday or the weekday with the time; older
                // dates use the general short pattern "g".
                if (diff.TotalDays < 7)
                {
                    string time = date.ToShortTimeString();
                    if (date.Date == now.Date.AddDays(-1))
                    {
                        ss = string.Format(Resources.YesterdayMask, time);
                    }
                    else
                    {
                        string day = date.ToString("dddd");
                        ss = string.Format(Resources.LastWeekMask, day, time);
                    }
                }
                else
                {
                    ss = date.ToString("g");
                }
                return ss;
            }
        }

        public static bool IsConnected
        {
            get
            {
                try
                {
                    string hostName = Dns.GetHostName(); // Retrieve the Name of HOST
                    IPHostEntry iphostentry = Dns.GetHostEntry(hostName);
                    // Only the first address is checked, and any lookup failure counts as not
                    // connected.
                    string IPADDR = iphostentry.AddressList[0].ToString();
                    return (IPADDR != IPAddress.Parse("127.0.0.1").ToString());
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Swaps in place through ref, unlike InvertSize, which returns a new value.
        /// </summary>
        public static void Swap(ref Size size)
        {
            int tmp = size.Width;
            size.Width = size.Height;
            size.Height = tmp;
        }

        public static Size InvertSize(Size size)
        {
            int w = size.Width;
            int h = size.Height;
            // These two sizes map to each other instead of swapping; any other size swaps, so
            // 240x320 becomes 320x240.
            if (w == 480 && h == 536)
                return new Size(640, 376);
            if (w == 640 && h == 376)
                return new Size(480, 536);
            return new Size(h, w);
        }
    }
}
