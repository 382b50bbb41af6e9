using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using Jigfdt.COMInterop;

namespace ZenbeFen.DtmTransparentProxy
{
    /// <summary>
    /// Try to mimic the layout of the BrinoLin DTMProxy.
    /// </summary>
    [ComVisible(false)]
    internal sealed class DTMProxyPersistency
    {
        #region Constants

        private const string BrinoLinSignature = "BrinoLin.Framework";
        private const string PersistencyVersion = "1.0.0.0";
        private const int MD5HashLength = 16;
        private const int ByteOrderDetectionValue = 0x12345678;

        #endregion

        #region Properties

        private string _DeviceApplicationName;
        private object _EmbeddedData;
        public Exception LastError;

        public string DeviceApplicationName
        {
            get { return _DeviceApplicationName; }
        }

        public object EmbeddedData
        {
            get { return _EmbeddedData; }
            set { _EmbeddedData = value; }
        }

        public bool HasErrors
        {
            get { return LastError != null; }
        }

        #endregion

        #region Constructors

        public DTMProxyPersistency(string deviceApplicationName)
        {
            _DeviceApplicationName = deviceApplicationName;
        }
        //for the COM interop
        public DTMProxyPersistency()
        {

        }

        #endregion

        #region Functions

        private void saveStringData(MemoryStream stream, string val)
        {
            saveStringData(stream, val, true);
        }

        private void saveStringData(MemoryStream stream, string val, bool saveLength)
        {
            if (saveLength)
            {
                stream.Write(BitConverter.GetBytes(val.Length), 0, 4);
            }
            for (int i = 0; i < val.Length; i++)
            {
                // One byte per character; Convert.ToByte throws OverflowException for any
                // character above 255.
                stream.WriteByte(Convert.ToByte(val[i]));
            }
        }

        private void loadStringData(MemoryStream stream, out string val)
        {
            val = string.Empty;
            byte[] length = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                length[i] = (byte)stream.ReadByte();
            }
            int strLength = BitConverter.ToInt32(length, 0);
            // Rejects negative or oversized lengths before allocating, so a damaged prefix cannot
            // request a huge buffer.
            if (strLength < 0 || strLength > stream.Length - stream.Position)
            {
                throw new InvalidDataException("String length exceeds the persistency data.");
            }
            loadStringData(stream, out val, strLength);
        }

        private void loadStringData(MemoryStream stream, out string val, int length)
        {
            byte[] data = new byte[length];
            // The return value of Read is ignored; when the stream is short the rest of the buffer
            // stays zero.
            stream.Read(data, 0, length);
            StringBuilder builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                builder.Append(Convert.ToChar(data[i]));
            }
            val = builder.ToString();
        }

        private ushort readUInt16(MemoryStream stream)
        {
            byte[] data = new byte[2];
            stream.Read(data, 0, 2);
            return BitConverter.ToUInt16(data, 0);
        }

        private void writeUInt16(MemoryStream stream, ushort data)
        {
            byte[] bytes = BitConverter.GetBytes(data);
            stream.Write(bytes, 0, bytes.Length);
        }

        private int readInt32(MemoryStream stream)
        {
            byte[] data = new byte[4];
            stream.Read(data, 0, 4);
            return BitConverter.ToInt32(data, 0);
        }

        private void writeInt32(MemoryStream stream, int data)
        {
            byte[] bytes = BitConverter.GetBytes(data);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Matches the saved form of a prefixed string: 4 length bytes plus one byte per character.
        /// </summary>
        private int getStringDataSize(string data)
        {
            return data.Length + 4;
        }

        #endregion

        #region Public functions

        public void Clear()
        {
            _EmbeddedData = null;
        }

        /// <summary>
        /// Called from the Save function in a COM based environment
        /// </summary>
        public void Serialize(out System.IO.MemoryStream stream)
        {
            // Layout: 15 signature bytes without a prefix, a 4-byte order marker, the prefixed
            // version, the prefixed application name, then optionally a 4-byte length, a 16-byte
            // MD5 and the data.
            stream = new MemoryStream();
            //write the identifier
            saveStringData(stream, BrinoLinSignature, false);
            //Write the marker for the byte ordering
            writeInt32(stream, ByteOrderDetectionValue);
            //write the version of the persistency data
            saveStringData(stream, PersistencyVersion);
            //write name of the device application
            saveStringData(stream, _DeviceApplicationName);
            if (_EmbeddedData != null)
            {
                // EmbeddedData must be a byte array here; any other non-null type leaves data null
                // and the next line throws.
                byte[] data = _EmbeddedData as byte[];
                //write data length
                writeInt32(stream, Convert.ToInt32(data.Length));
                //calculate hash of embedded data
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                byte[] md5Hash = provider.ComputeHash(data);
                provider.Clear();
                //write hash and embedded data
                for (int i = 0; i < md5Hash.Length; i++)
                {
                    stream.WriteByte(md5Hash[i]);
                }
                stream.Write(data, 0, data.Length);

            }
        }

        /// <summary>
        /// Called from the Load function in a COM based environment
        /// </summary>
        public MemoryStream Deserialize(System.Runtime.InteropServices.UCOMIStream stream, RuntimeConfiguration conf)
        {
            string firstTenChars;

            //Load the data in a Memorystream object.
            MemoryStream memStream = DTMProxyPersistency.LoadFromCOMStream(stream);

            // Peeks at the first 15 bytes and rewinds, so the stream comes back at position 0
            // whether or not it matched.
            loadStringData(memStream, out firstTenChars, BrinoLinSignature.Length);
            memStream.Seek(0, System.IO.SeekOrigin.Begin);
            // When the signature does not match, nothing is parsed, LastError is left as it was
            // and EmbeddedData keeps its value.
            if (firstTenChars == BrinoLinSignature)
            {
                Deserialize(memStream);
            }
            return memStream;
        }

        /// <summary>
        /// Called from the Load function in a COM based environment
        /// </summary>
        public void Deserialize(MemoryStream stream)
        {
            string fileIdentifier;
            string version;
            try
            {
                this.LastError = null;
                // The identifier and the byte order marker are read only to skip them; they are
                // not compared.
                loadStringData(stream, out fileIdentifier, BrinoLinSignature.Length);
                //read byte order marker
                readInt32(stream);
                loadStringData(stream, out version);
                loadStringData(stream, out _DeviceApplicationName);

                //load length of data
                int length = readInt32(stream);
                //load md5
                byte[] storedHash = new byte[MD5HashLength];
                for (int i = 0; i < MD5HashLength; i++)
                {
                    storedHash[i] = Convert.ToByte(stream.ReadByte());
                }
                // The bounds check comes after the 16 hash bytes, so it measures against the bytes
                // that follow the hash.
                if (length < 0 || length > stream.Length - stream.Position)
                {
                    throw new InvalidDataException("Embedded data length exceeds the persistency data.");
                }
                //load data
                byte[] data = new byte[length];
                stream.Read(data, 0, length);
                //calculate hash of embedded data
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                byte[] md5Hash = provider.ComputeHash(data);
                provider.Clear();
                // The data is stored before the hash comparison; on a mismatch the catch and
                // HasErrors below replace it with an empty array.
                _EmbeddedData = data;
                for (int i = 0; i < MD5HashLength; i++)
                {
                    if (md5Hash[i] != storedHash[i])
                    {
                        throw new InvalidDataException("Checksum of the embedded data does not match.");
                    }
                }
            }
            catch (Exception ex)
            {    //This error should not occur from within the FDT.
                LastError = ex;
            }
            // Any failure, including a stream that ends after the name with no data section,
            // leaves EmbeddedData as an empty array and the exception in LastError.
            if (HasErrors)
            {
                _EmbeddedData = new byte[0];
            }

        }

        /// <summary>
        /// Returns the size of the persistency data in bytes.
        /// </summary>
        public int GetPersistencySize()
        {
            // Counts the same layout that Serialize writes: the signature without a prefix, the
            // byte order marker, the prefixed strings and, when present, the data section.
            int ret = 0;
            ret += getStringDataSize(_DeviceApplicationName);
            ret += BrinoLinSignature.Length + 4;
            ret += getStringDataSize(PersistencyVersion);
            byte[] data = _EmbeddedData as byte[];
            if (data != null)
            {
                ret += 4 + MD5HashLength + data.Length;
            }
            return ret;
        }

        /// <summary>
        /// Convert the COM Stream interface into a memory stream object.
        /// </summary>
        /// <param name="persistencyStream">COM based data stream</param>
        public static MemoryStream LoadFromCOMStream(UCOMIStream persistencyStream)
        {
            //Read the data from the stream object using the Read method.
            int cbSize;
            byte[] data;
            IntPtr intPtr = new IntPtr(0);
            System.Runtime.InteropServices.STATSTG objSTATSTG;
            persistencyStream.Stat(out objSTATSTG, (int)Constants.STATFLAG.STATFLAG_NONAME);
            // The whole stream size reported by Stat is read into one buffer; a size above
            // int.MaxValue does not fit this cast.
            cbSize = (int)objSTATSTG.cbSize;
            data = new byte[cbSize];
            // A zero pointer tells IStream.Read not to report the byte count, so a short read is
            // not detected.
            persistencyStream.Read(data, cbSize, intPtr);
            return new MemoryStream(data);
        }

        /// <summary>
        /// Write the memory stream data into the COM stream.
        /// </summary>
        /// <param name="persistencyStream">COM based data stream</param>
        public static void SaveToCOMStream(UCOMIStream persistencyStream, MemoryStream data)
        {
            byte[] myByte = data.ToArray();
            IntPtr intPtr = new IntPtr(0);
            persistencyStream.Write(myByte, myByte.Length, intPtr);
        }

        /// <summary>
        /// Save the persistency data in a property bag
        /// </summary>
        public static void SaveToPropertyBag(UCOMIPropertyBag propertyBag, MemoryStream data)
        {
            object objData = data.ToArray();
            // The property name is the signature text, and LoadFromPropertyBag reads the same key.
            propertyBag.Write(BrinoLinSignature, ref objData);
        }

        /// <summary>
        /// Load the persistency data from a property bag
        /// </summary>
        public static MemoryStream LoadFromPropertyBag(UCOMIPropertyBag propertyBag)
        {
            UCOMIErrorLog errorLog = null;
            object objData;
            propertyBag.Read(BrinoLinSignature, out objData, errorLog);
            // Returns null when the bag holds something other than a byte array.
            byte[] data = objData as byte[];
            if (data != null)
            {
                return new MemoryStream(data);
            }
            return null;
        }

        #endregion
    }
}
