// Stand-in for a PROFIBUS PA or PROFINET IO field device behind the parent communication channel: its records
// (slot, subslot, index; subslot 0 for PROFIBUS) kept in memory, read and written by DP/V1 and PROFINET record
// requests. As the PA profile places them: the directory object in slot 1 (header at index 0, the entries at
// index 1) lists a physical block at slot 0, index 16, a transducer and a function block; the physical block's
// parameter 10 is the manufacturer id.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameHost.Frame
{
    public sealed class FieldbusDevice
    {
        private readonly object _Sync = new object();
        private readonly Dictionary<(int Slot, int Subslot, int Index), byte[]> _Records = new Dictionary<(int Slot, int Subslot, int Index), byte[]>();
        private readonly List<(int Slot, int Subslot, int Index)> _Reads = new List<(int Slot, int Subslot, int Index)>();

        public FieldbusDevice(ushort manufacturerId)
        {
            // Directory id, revision, directory objects, entries, first composite list entry, composite list entries.
            _Records[(1, 0, 0)] = new byte[] { 0, 0, 0, 1, 0, 1, 0, 6, 0, 1, 0, 3 };
            // Composite list entries (index, offset, count) of the physical, transducer and function blocks, then a
            // composite directory entry (slot, index, parameter count) per block.
            _Records[(1, 0, 1)] = new byte[] { 1, 4, 0, 1, 1, 5, 0, 1, 1, 6, 0, 1, 0, 16, 0, 50, 0, 80, 0, 30, 1, 16, 0, 20 };
            _Records[(0, 0, 26)] = new[] { (byte)(manufacturerId >> 8), (byte)manufacturerId };
        }

        /// <summary>The records read, in order.</summary>
        public IReadOnlyList<(int Slot, int Subslot, int Index)> Reads { get { lock (_Sync) return _Reads.ToList(); } }

        /// <summary>The record's data, or null when the device has no record there.</summary>
        public byte[] Read(int slot, int subslot, int index)
        {
            lock (_Sync)
            {
                _Reads.Add((slot, subslot, index));
                return _Records.TryGetValue((slot, subslot, index), out var data) ? (byte[])data.Clone() : null;
            }
        }

        /// <summary>Replaces the record's data; false when the device has no record there.</summary>
        public bool Write(int slot, int subslot, int index, byte[] data)
        {
            lock (_Sync)
            {
                if (!_Records.ContainsKey((slot, subslot, index)))
                {
                    return false;
                }
                _Records[(slot, subslot, index)] = (byte[])(data ?? Array.Empty<byte>()).Clone();
                return true;
            }
        }
    }
}
