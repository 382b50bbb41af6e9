// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI): the transactions the
// engine hands to the DTM's IDeviceCommunication and the responses it gets back, one pair per protocol. The engine
// matches a response to its request by the transaction id; a response carries the DTM's service error (ServiceError
// codes) and, where the communication failed, a CommunicationError.
namespace Fdi.DeviceModelServices.Managed.Communication
{
    public abstract class TransactionBase
    {
        private readonly string _TransactionId;

        protected TransactionBase(string transactionId)
        {
            _TransactionId = transactionId;
        }

        public string GetTransactionId() => _TransactionId;

        public override string ToString() => GetType().Name + " " + _TransactionId;
    }

    public abstract class TransactionRequest : TransactionBase
    {
        protected TransactionRequest(string transactionId)
            : base(transactionId)
        {
        }
    }

    public abstract class TransactionResponse : TransactionBase
    {
        private readonly CommunicationError _ErrorInfo;

        protected TransactionResponse(string transactionId, int serviceError, CommunicationError errorInfo)
            : base(transactionId)
        {
            _ErrorInfo = errorInfo;
        }

        public CommunicationError GetErrorInfo() => _ErrorInfo;
    }

    public class HartTransactionRequest : TransactionRequest
    {
        private readonly ushort _CommandNumber;
        private readonly byte[] _RequestData;

        public HartTransactionRequest(string transactionId, ushort commandNumber, byte[] requestData)
            : base(transactionId)
        {
            _CommandNumber = commandNumber;
            _RequestData = requestData;
        }

        public ushort GetCommandNumber() => _CommandNumber;

        public byte[] GetRequestData() => _RequestData;
    }

    /// <summary>The reply data start with the response code byte and the field device status byte.</summary>
    public class HartTransactionResponse : TransactionResponse
    {
        private readonly ushort _CommandNumber;
        private readonly byte[] _ReplyData;

        public HartTransactionResponse(string transactionId, ushort commandNumber, byte[] replyData, int serviceError, CommunicationError errorInfo)
            : base(transactionId, serviceError, errorInfo)
        {
            _CommandNumber = commandNumber;
            _ReplyData = replyData;
        }

        public ushort GetCommandNumber() => _CommandNumber;

        public byte[] GetReplyData() => _ReplyData;
    }

    public class ProfibusReadRequest : TransactionRequest
    {
        private readonly byte _Slot;
        private readonly byte _Index;

        public ProfibusReadRequest(string transactionId, byte slot, byte index)
            : base(transactionId)
        {
            _Slot = slot;
            _Index = index;
        }

        public byte GetSlot() => _Slot;

        public byte GetIndex() => _Index;
    }

    public class ProfibusWriteRequest : TransactionRequest
    {
        private readonly byte _Slot;
        private readonly byte _Index;
        private readonly byte[] _RequestData;

        public ProfibusWriteRequest(string transactionId, byte slot, byte index, byte[] requestData)
            : base(transactionId)
        {
            _Slot = slot;
            _Index = index;
            _RequestData = requestData;
        }

        public byte GetSlot() => _Slot;

        public byte GetIndex() => _Index;

        public byte[] GetRequestData() => _RequestData;
    }

    public class ProfibusWriteResponse : TransactionResponse
    {
        private readonly byte[] _ResponseCodes;

        public ProfibusWriteResponse(string transactionId, byte slot, byte index, byte[] responseCodes, int serviceError, CommunicationError errorInfo)
            : base(transactionId, serviceError, errorInfo)
        {
            _ResponseCodes = responseCodes;
        }

        public byte[] GetResponseCodes() => _ResponseCodes;
    }

    public class ProfibusReadResponse : TransactionResponse
    {
        private readonly byte[] _ReplyData;
        private readonly byte[] _ResponseCodes;

        public ProfibusReadResponse(string transactionId, byte slot, byte index, byte[] replyData, byte[] responseCodes, int serviceError, CommunicationError errorInfo)
            : base(transactionId, serviceError, errorInfo)
        {
            _ReplyData = replyData;
            _ResponseCodes = responseCodes;
        }

        public byte[] GetResponseCodes() => _ResponseCodes;

        public byte[] GetReplyData() => _ReplyData;
    }

    public class ProfinetReadRequest : TransactionRequest
    {
        private readonly uint _Api;
        private readonly uint _Slot;
        private readonly uint _SubSlot;
        private readonly uint _Index;

        public ProfinetReadRequest(string transactionId, uint slot, uint subSlot, uint index, uint api)
            : base(transactionId)
        {
            _Slot = slot;
            _SubSlot = subSlot;
            _Index = index;
            _Api = api;
        }

        public uint GetApi() => _Api;

        public uint GetSlot() => _Slot;

        public uint GetSubSlot() => _SubSlot;

        public uint GetIndex() => _Index;
    }

    public class ProfinetWriteRequest : TransactionRequest
    {
        private readonly uint _Api;
        private readonly uint _Slot;
        private readonly uint _SubSlot;
        private readonly uint _Index;
        private readonly byte[] _RequestData;

        public ProfinetWriteRequest(string transactionId, uint slot, uint subSlot, uint index, uint api, byte[] requestData)
            : base(transactionId)
        {
            _Slot = slot;
            _SubSlot = subSlot;
            _Index = index;
            _Api = api;
            _RequestData = requestData;
        }

        public uint GetApi() => _Api;

        public uint GetSlot() => _Slot;

        public uint GetSubSlot() => _SubSlot;

        public uint GetIndex() => _Index;

        public byte[] GetRequestData() => _RequestData;
    }

    public class ProfinetWriteResponse : TransactionResponse
    {
        private readonly byte[] _ResponseCodes;

        public ProfinetWriteResponse(string transactionId, ushort slot, ushort subSlot, ushort index, uint api, byte[] responseCodes, int serviceError, CommunicationError errorInfo)
            : base(transactionId, serviceError, errorInfo)
        {
            _ResponseCodes = responseCodes;
        }

        public byte[] GetResponseCodes() => _ResponseCodes;
    }

    public class ProfinetReadResponse : TransactionResponse
    {
        private readonly byte[] _ReplyData;
        private readonly byte[] _ResponseCodes;

        public ProfinetReadResponse(string transactionId, ushort slot, ushort subSlot, ushort index, uint api, byte[] replyData, byte[] responseCodes, int serviceError, CommunicationError errorInfo)
            : base(transactionId, serviceError, errorInfo)
        {
            _ReplyData = replyData;
            _ResponseCodes = responseCodes;
        }

        public byte[] GetResponseCodes() => _ResponseCodes;

        public byte[] GetReplyData() => _ReplyData;
    }
}
