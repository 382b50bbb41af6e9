/*
 * Parses one Slot(n) = "name" default allowed,... line from a GSD slot section into its number,
 * name, default module and allowed modules.
 */
using System.Collections.Generic;

namespace ZenbeFen.FdiDtm.ProtocolProfibus.Gsd
{
    class Slot
    {
        public int Number { get; private set; }
        public string Name { get;  private set; }
        public int DefaultModule { get; private set; }
        public List<int> AllowedModules { get; private set; }
        /// <summary>
        /// Used to find where the default module number starts after the name.
        /// </summary>
        static readonly char[] Digits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        public Slot(int number)
        {
            this.Number = number;
            this.AllowedModules = new List<int>();
        }

        public static Slot Parse(string line)
        {
            Slot slot = null;
            string[] tokens = line.Split('=');
            // Tries the numbers 1 to 99 in turn and stops at the first whose Slot(n) prefix
            // matches; for any other number, slot stays null and null is returned.
            for (int i = 1; i < 100; i++)
            {
                if (tokens[0].Trim().StartsWith(string.Format("Slot({0})", i)))
                {
                    slot = new Slot(i);
                }

                if (slot != null)
                {
                    break;
                }
            }

            if(slot != null)
            {
                // parse name
                string str = tokens[1];
                int first = str.IndexOf('"');
                first++;
                int second = str.IndexOf('"', first);
                slot.Name = str.Substring(first, second - first);

                // defaultModule
                int start = str.IndexOfAny(Digits, second);
                int end = str.IndexOf(' ', start);
                string defaultSlotStr = str.Substring(start, end - start);
                slot.DefaultModule = int.Parse(defaultSlotStr);

                // allowedSlots
                string allowed = str.Substring(end, str.Length - end);
                string[]allowedArray = allowed.Split(',');
                foreach (string allowedSlot in allowedArray)
                {
                    slot.AllowedModules.Add(int.Parse(allowedSlot.Trim()));
                }

            }
            return slot;
        }
    }
}
