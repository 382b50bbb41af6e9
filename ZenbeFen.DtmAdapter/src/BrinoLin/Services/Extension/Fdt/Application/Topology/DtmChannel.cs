/*
 * Describes one channel of a DTM as an immutable, serializable service parameter: an identifier,
 * the owning DtmReference, a channel type, a protocol name and path, and protocol GUIDs. The
 * constructor uses DbC to require non-empty strings and non-null references. IsValid repeats the
 * string checks and adds a GUID test and a reference-validity test. Only the channel path feeds
 * the hash data, and ToString renders every field.
 */
using ZenbeFen.DtmAdapter.BrinoLin.BasicDataTypes.AbstractTypes;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.DesignByContract;
using System;
using System.Collections;

namespace ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology
{
    [Serializable]
    class DtmChannel : ServiceParameter
    {
        private readonly DtmChannelType _channelType;
        private readonly DtmReference _dtmReference;
        private readonly string _protocolName;
        private readonly Guid[] _protocolIdentifier;
        private readonly string _channelPath;
        private readonly string _channelIdentifier;

        /// <summary>
        /// protocolIdentifier is a params array, so GUIDs can be passed inline; passing none yields
        /// an empty array, which the not-null check accepts, while an explicit null is rejected.
        /// </summary>
        public DtmChannel(
            string identifier,
            DtmReference dtmReference,
            DtmChannelType channelType,
            string protocolName,
            string channelPath,
            params Guid[] protocolIdentifier)
            : base(true)
        {
            DbC.Require(this, identifier != null && identifier != string.Empty, "Channel ID cannot be null or empty");
            DbC.RequireParameterNotNull(this, dtmReference);
            DbC.RequireParameterNotNull(this, protocolIdentifier);
            DbC.Require(this, protocolName != null && protocolName != string.Empty, "Value cannot be null or empty");
            DbC.Require(this, channelPath != null && channelPath != string.Empty, "Value cannot be null or empty");

            _channelIdentifier = identifier;
            _dtmReference = dtmReference;
            _channelType = channelType;
            // The array is kept as given, not copied, so ProtocolIdentifiers returns this same
            // instance.
            _protocolIdentifier = protocolIdentifier;
            _channelPath = channelPath;
            _protocolName = protocolName;
        }

        /// <summary>
        /// Only the channel path is added here, so two channels with the same path but different
        /// identifiers or protocols contribute equal hash fields.
        /// </summary>
        protected override void OnGetHashData(ArrayList customHashFields)
        {
            customHashFields.Add(this._channelPath);
        }

        public DtmReference DtmReference
        {
            get { return _dtmReference; }
        }

        public DtmChannelType ChannelType
        {
            get { return _channelType; }
        }

        public string ProtocolName
        {
            get { return _protocolName; }
        }

        public Guid[] ProtocolIdentifiers
        {
            get { return _protocolIdentifier; }
        }

        public string ChannelPath
        {
            get { return _channelPath; }
        }

        public string Identifier
        {
            get { return _channelIdentifier; }
        }

        /// <summary>
        /// The checks run in sequence behind the result flag, so after the first failure every
        /// later check is skipped.
        /// </summary>
        public bool IsValid()
        {
            // Check all mandatory strings
            bool result = true;
            if (_protocolName == null || _protocolName == string.Empty)
            {
                result = false;
            }

            if (result)
            {
                if (_channelPath == null || _channelPath == string.Empty)
                {
                    result = false;
                }
            }

            // Check the first Protocol Id
            if (result)
            {
                // Only the first GUID is inspected: an empty array passes, {Guid.Empty, x} fails,
                // while {x, Guid.Empty} passes.
                if (_protocolIdentifier.Length > 0 && _protocolIdentifier[0] == Guid.Empty)
                {
                    result = false;
                }
            }

            // Check DtmReference
            if (result)
            {
                // The constructor already requires a reference, so in practice this fails when the
                // reference's own IsValid returns false, such as on an empty system tag.
                if (this.DtmReference == null || !this.DtmReference.IsValid())
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// The GUIDs are listed comma-separated inside braces, so two GUIDs give "{g1, g2}"; with
        /// no GUIDs the loop never runs and only "}" is written.
        /// </summary>
        public override string ToString()
        {
            string protocolIdentifiers = "";
            string openBrace = "{";

            foreach (Guid guid in _protocolIdentifier)
            {
                protocolIdentifiers += openBrace + guid.ToString();
                openBrace = ", ";
            }

            protocolIdentifiers += "}";

            // A null reference renders as empty text through the null-conditional call instead of
            // throwing.
            return "DtmChannel(Identifier=='" + _channelIdentifier + "' DtmReference==" + _dtmReference?.ToString() + "' ChannelType==" + _channelType.ToString() + " ProtocolName=='" + _protocolName + "' ChannelPath=='" + _channelPath + "' ProtocolIdentifier==" + protocolIdentifiers + ")";
        }
    }
}
