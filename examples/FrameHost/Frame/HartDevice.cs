// Stand-in for a HART field device behind the parent communication channel: a transmitter that answers the HART
// commands the DTM's device model uses (0 identity, 1 primary variable, 15 range and damping, 20/22 long tag,
// 34 damping, 35 range, 41 self test, 44 PV unit, 48 additional status) from values it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FrameHost.Frame
{
    /// <summary>
    /// Keeps one transmitter's values in memory and answers numbered commands from them. Process
    /// logs every command number under a private lock and then switches on it. Read commands build
    /// reply bytes from the current properties. Write commands first check the request length and
    /// answer 5 with no data when it is too short; otherwise they store the new values and echo the
    /// bytes they accepted. Command numbers the switch does not handle get 64. Floats pass through
    /// Float and ToFloat, which reverse BitConverter's byte order.
    /// </summary>
    public sealed class HartDevice
    {
        /// <summary>
        /// Response code for any command number the switch has no case for.
        /// </summary>
        private const byte NotImplemented = 64;
        /// <summary>
        /// Taken by Process and Commands. Property setters called outside Process do not take it.
        /// </summary>
        private readonly object _Sync = new object();
        /// <summary>
        /// Grows by one on each Process call, whether the command succeeds, is refused or is
        /// unknown.
        /// </summary>
        private readonly List<int> _Commands = new List<int>();

        public HartDevice(byte manufacturerId, byte deviceTypeCode, byte deviceRevision)
        {
            ManufacturerId = manufacturerId;
            DeviceTypeCode = deviceTypeCode;
            DeviceRevision = deviceRevision;
        }

        public byte ManufacturerId { get; }
        public byte DeviceTypeCode { get; }
        public byte DeviceRevision { get; }

        /// <summary>
        /// These defaults are reported until a write command or the owner changes them.
        /// </summary>
        public string LongTag { get; set; } = "TT-100";
        public byte PvUnit { get; set; } = 32; // degrees Celsius
        public float PrimaryVariable { get; set; } = 21.5f;
        public float UpperRangeValue { get; set; } = 150f;
        public float LowerRangeValue { get; set; } = -50f;
        public float Damping { get; set; } = 0.5f;

        /// <summary>The additional status (command 48): 0 is a good device.</summary>
        public byte HealthStatus { get; set; }

        /// <summary>The command numbers received, in order.</summary>
        public IReadOnlyList<int> Commands { get { lock (_Sync) return _Commands.ToList(); } }

        /// <summary>Answers one command: the response code (0 = success) and the reply data.</summary>
        public (byte ResponseCode, byte[] Data) Process(int command, byte[] request)
        {
            // A null request counts as empty, so write commands answer 5 instead of throwing.
            request = request ?? Array.Empty<byte>();
            lock (_Sync)
            {
                // Logged before the switch, so refused and unknown commands also appear in
                // Commands.
                _Commands.Add(command);
                switch (command)
                {
                    case 0:
                        // Fixed 12-byte reply in which only the three constructor values vary.
                        return (0, new byte[] { 254, ManufacturerId, DeviceTypeCode, 5, 5, DeviceRevision, 1, 8, 0, 0x12, 0x34, 0x56 });
                    case 1:
                        // Five bytes: the unit code, then the float. With the defaults this is 32,
                        // 0x41, 0xAC, 0x00, 0x00 (21.5).
                        return (0, new[] { PvUnit }.Concat(Float(PrimaryVariable)).ToArray());
                    case 15:
                        // Eighteen bytes: two zeros, the unit, the upper value, the lower value,
                        // the damping float, then three constant bytes.
                        return (0, new byte[] { 0, 0, PvUnit }.Concat(Float(UpperRangeValue)).Concat(Float(LowerRangeValue)).Concat(Float(Damping)).Concat(new byte[] { 251, 250, 0 }).ToArray());
                    case 20:
                        // The tag is space-padded or cut to exactly 32 bytes.
                        return (0, Latin1(LongTag, 32));
                    case 22:
                        // Bytes past the first 32 are ignored. A short request leaves LongTag
                        // unchanged.
                        if (request.Length < 32) return (5, Array.Empty<byte>()); // too few data bytes
                        // Trailing spaces and NULs are trimmed, so reading the tag back with
                        // command 20 re-pads it to the same 32 bytes.
                        LongTag = Encoding.GetEncoding("ISO-8859-1").GetString(request, 0, 32).TrimEnd(' ', '\0');
                        // The reply echoes the raw 32 bytes, not the trimmed tag.
                        return (0, request.Take(32).ToArray());
                    case 34:
                        if (request.Length < 4) return (5, Array.Empty<byte>());
                        Damping = ToFloat(request, 0);
                        return (0, request.Take(4).ToArray());
                    case 35:
                        // Nine bytes are needed: the unit at offset 0, the upper value at 1..4 and
                        // the lower value at 5..8.
                        if (request.Length < 9) return (5, Array.Empty<byte>());
                        PvUnit = request[0];
                        UpperRangeValue = ToFloat(request, 1);
                        LowerRangeValue = ToFloat(request, 5);
                        return (0, request.Take(9).ToArray());
                    case 41:
                        // Always succeeds with no data and changes no state.
                        return (0, Array.Empty<byte>());
                    case 44:
                        if (request.Length < 1) return (5, Array.Empty<byte>());
                        // Changes the unit that later replies to commands 1 and 15 report.
                        PvUnit = request[0];
                        return (0, new[] { PvUnit });
                    case 48:
                        // HealthStatus followed by five zero bytes.
                        return (0, new byte[] { HealthStatus, 0, 0, 0, 0, 0 });
                    default:
                        return (NotImplemented, Array.Empty<byte>());
                }
            }
        }

        /// <summary>
        /// Starts from a buffer of spaces and copies at most length bytes. For example, "TT-100"
        /// fills 6 bytes and leaves 26 spaces.
        /// </summary>
        private static byte[] Latin1(string text, int length)
        {
            var result = Enumerable.Repeat((byte)' ', length).ToArray();
            var bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(text ?? string.Empty);
            Array.Copy(bytes, result, Math.Min(length, bytes.Length));
            return result;
        }

        /// <summary>
        /// Reverses BitConverter's bytes; on a little-endian machine the most significant byte
        /// therefore comes first.
        /// </summary>
        private static byte[] Float(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            return new[] { bytes[3], bytes[2], bytes[1], bytes[0] };
        }

        /// <summary>
        /// The inverse of Float. It reads data[offset..offset+3], which the length checks in
        /// Process guarantee.
        /// </summary>
        private static float ToFloat(byte[] data, int offset)
        {
            return BitConverter.ToSingle(new[] { data[offset + 3], data[offset + 2], data[offset + 1], data[offset] }, 0);
        }
    }
}
