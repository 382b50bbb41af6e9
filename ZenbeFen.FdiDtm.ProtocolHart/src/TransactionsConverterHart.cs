using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Fdi.DeviceModelServices.Managed;
using Fdi.DeviceModelServices.Managed.Communication;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.FdiDtm.ProtocolSupport.Extensions;

namespace ZenbeFen.FdiDtm.ProtocolHart
{
    internal sealed class TransactionsConverterHart : ITransactionsConverter
    {
        private XmlSerializer _DirectAccessDeSerializer;
        private readonly IDtmLogger _Logger;
        private XmlSerializer _DirectAccessSerializer;

        public TransactionsConverterHart( IDtmLogger logger )
        {
            _Logger = logger;
            _DirectAccessDeSerializer = null;
            _DirectAccessSerializer = null;
        }

        public void ProcessCommunicationResponse(
              Dictionary<string, Fdt.Communication.TransactionRequest> transactionRequests
            , FdtList<Fdt.Communication.TransactionResponse> transactionResponses
            , ICallback<IEnumerable<TransactionResponse>> callback
            , CallIdentifier callIdentifier
            )
        {
            var result = new List<TransactionResponse>( transactionResponses.Count );

            try
            {
                foreach (var response in transactionResponses)
                {
                    TransactionResponse mappedResult;

                    if (response is Fdt.Communication.Hart.HartTransactionResponse hartResponse)
                    {
                        mappedResult = new HartTransactionResponse(
                            hartResponse.Id, 
                            (ushort)hartResponse.CommandNumber,
                            GetCommunicationDataFromResponse(hartResponse),
                            hartResponse.ToServiceError<Fdt.Communication.Hart.HartTransactionResponse>(),
                            hartResponse.ToFdiCommunicationError()
                            );
                    }
                    else
                    {
                        var transId = response.Id ?? "Unknown";
  
                        transactionRequests.TryGetValue(transId, out var request );
                        
                        mappedResult = new HartTransactionResponse(
                            transId,
                            (ushort)((request as Fdt.Communication.Hart.HartTransactionRequest)?.CommandNumber ?? 0),
                            Array.Empty<byte>(),
                            response.ToServiceError<Fdt.Communication.Hart.HartTransactionResponse>(),
                            response.ToFdiCommunicationError<Fdt.Communication.Hart.HartTransactionResponse>()
                            );
                    }
                    
                    result.Add(mappedResult);

                    var errorInfo = mappedResult.GetErrorInfo();

                    if (errorInfo != null)
                    {
                        // see https://itc.fdtassociation.org/forum/dtm-implementation/1144/fdi-error-codes
                        _Logger.LogError(
                            this, 
                            "Communication error '{0} - {1}' received for HART command '{2}'; Error Code: '{3}'; Reply Data: '{4}'", 
                            errorInfo.GetError(),
                            errorInfo.GetErrorDescriptor(),
                            ((HartTransactionResponse)mappedResult).GetCommandNumber(),
                            errorInfo.GetErrorCode(),
                            ((HartTransactionResponse)mappedResult).GetReplyData().ToHex() 
                            );
                    }
                }

                callback?.OnFinished(callIdentifier, result);
            }
            catch (Exception e)
            {
                var error = new Fdi.DeviceModelServices.Managed.Errors.Error(e.ToString(), StatusCode.Failed );
                callback?.OnFailed(callIdentifier, error);
            }
        }

        public FdtList<Fdt.Communication.TransactionRequest> ConvertTransactionRequest(IEnumerable<TransactionRequest> transactionRequest)
        {
            var requests = new FdtList<Fdt.Communication.TransactionRequest>();

            foreach (var request in transactionRequest)
            {
                if (!(request is HartTransactionRequest hartRequest))
                {
                    throw new ArgumentException("Expected HartTransactionRequest");
                }

                var req = new Fdt.Communication.Hart.HartTransactionRequest
                    ((byte) hartRequest.GetCommandNumber())
                    {
                        Id = request.GetTransactionId(),
                        CommunicationData = hartRequest.GetRequestData(),
                };
                
                requests.Add(req);
            }

            return requests;
        }

        public FdtList<Fdt.Communication.TransactionRequest> XmlToTransactionRequest(string message)
        {
            var requests = new FdtList<Fdt.Communication.TransactionRequest>();

            using (var reader = new System.Xml.XmlTextReader(message, System.Xml.XmlNodeType.Element, null))
            {
                reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;

                if (!(DirectAccessDeSerializer.Deserialize(reader) is HartTransferSendData hartData))
                {
                    throw new ArgumentException("The message is not of type HARTTransferSendDataT", message);
                }

                var req = new Fdt.Communication.Hart.HartTransactionRequest((byte)hartData.Command)
                {
                    Id = Guid.NewGuid().ToString(),
                    CommunicationData = hartData.Request
                };

                requests.Add(req);
            }

            return requests;
        }

        public string TransactionResponseToXml(IEnumerable<TransactionResponse> responseList)
        {
            var result = string.Empty;

            var hartResultData = new HartTransferResultData();

            var hartResponse = responseList.FirstOrDefault() as Fdi.DeviceModelServices.Managed.Communication.HartTransactionResponse;

            if (hartResponse != null)
            {
                hartResultData.Command = hartResponse.GetCommandNumber();

                hartResultData.Reply = hartResponse.GetReplyData().ToArray();

                using (var writer = new StringWriter())
                {
                    DirectAccessSerializer.Serialize(writer, hartResultData);
                    result = writer.ToString();
                }
            }

            return result;
        }

        private static byte[] GetCommunicationDataFromResponse(Fdt.Communication.Hart.HartTransactionResponse resp)
        {
            var result = new byte[(resp.CommunicationData?.Length ?? 0) + 2];

            if (resp.Status.CommandStatus.HasValue)
            {
                result[0] = (byte)resp.Status.CommandStatus.Value;

                if ((result[0] == HartConstants.ResponseCode.DelayedResponseRunning) ||
                    (result[0] == HartConstants.ResponseCode.DelayedResponseConflict) ||
                    (result[0] == HartConstants.ResponseCode.DelayedResponseInit))
                {
                    result[0] = HartConstants.ResponseCode.DelayedResponseDead;
                }
            }
            else
            {
                result[0] = 0;
            }

            result[1] = (byte)resp.Status.DeviceStatus;

            if (resp.CommunicationData != null)
            {
                Array.Copy(resp.CommunicationData, 0, result, 2, resp.CommunicationData.Length);
            }

            return result;
        }

        private XmlSerializer DirectAccessDeSerializer
        {
            get
            {
                return _DirectAccessDeSerializer ?? 
                       ( _DirectAccessDeSerializer = new XmlSerializer(typeof(HartTransferSendData)) );
            }
        }

        private XmlSerializer DirectAccessSerializer
        {
            get
            {
                return _DirectAccessSerializer ?? 
                       ( _DirectAccessSerializer = new XmlSerializer(typeof(HartTransferResultData)) );
            }
        }
    }

    #region Xml serialization HART proprietary

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [System.Xml.Serialization.XmlRootAttribute("sendData", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class HartTransferSendData
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="COMMAND")]
        public uint Command {get;set;}

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "REQUEST", DataType = "hexBinary")]
        public byte[] Request {get;set;}
    }



    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddressTypeTDMA))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddressTypeIP))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AddressTypeTP))]
    public partial class LongAddress
    {
        /// <remarks/>
        public string DevAddr { get; set; }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeTDMA : LongAddress
    {    
        /// <remarks/>
        public ushort NetworkID { get; set; }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeIP: LongAddress
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("IPv4Address", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("IPv6Address", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Value { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IpAddressType Type { get; set; }

        /// <remarks/>
        public ushort IPPort { get; set; }
    }
  
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(
        Namespace = "http://HCF/2012/FDI/PROFILE/HART", 
        IncludeInSchema = false)]
    public enum IpAddressType
    {
        /// <remarks/>
        IPv4Address,
        /// <remarks/>
        IPv6Address,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class AddressTypeTP : LongAddress
    {
        /// <remarks/>
        public byte DevPollAddr { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DevPollAddrSpecified { get; set; }
    }

    public enum HartProtocol
    {
        Unknown,
        Basic,
        FSK,
        Wireless,
        RS485,
        Infrared,
        IP
    }


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class Address
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AddressIP", typeof(AddressTypeIP))]
        [System.Xml.Serialization.XmlElementAttribute("AddressTDMA", typeof(AddressTypeTDMA))]
        [System.Xml.Serialization.XmlElementAttribute("AddressTP", typeof(AddressTypeTP))]
        public LongAddress Value { get; set; }

    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class Identification
    {
         public Identification()
         {
             // default according to the spec
             RevCounter = 0;
         }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="MANUFACTURER_ID")]
       public ushort ManufacturerId {get;set;}
      
      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DEVICE_TYPE")]
      public ushort DeviceType {get;set;}
    
      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="UNIVERSAL_REVISION")]
      public byte UniversalRevision {get;set;}

      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DEVICE_REVISION")]
      public byte DeviceRevision {get;set;}

      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SERIAL_NUMBER")]
      public uint SerialNo {get;set;}

      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="HARDWARE_REVISION")]
      public byte HardwareRevision {get;set;}

      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SOFTWARE_REVISION")]
      public byte SoftwareRevision {get;set;}

      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="REV_COUNTER")]
       [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "0")]
       public ushort RevCounter {get;set;}
       // default (according to the spec) is 0
       
      /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="TAG")]
      public string Tag {get;set;}
   }
     
   /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    public partial class ConnectionPoint
    {    
        /// <remarks/>
        public Identification Identification {get;set;}
    
        /// <remarks/>
        public Address Address {get;set;}
      
     }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [System.Xml.Serialization.XmlRootAttribute("receiveData", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class HartTransferResultData
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="COMMAND")]
        public uint Command {get;set;}

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "hexBinary", AttributeName="REPLY")]
        public byte[]  Reply {get;set;}
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://HCF/2012/FDI/PROFILE/HART")]
    [System.Xml.Serialization.XmlRootAttribute("Network", Namespace = "http://HCF/2012/FDI/PROFILE/HART", IsNullable = false)]
    public partial class Network
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ConnectionPoint")]
        public ConnectionPoint[] ConnectionPoint {get;set;}
}

#endregion
}
