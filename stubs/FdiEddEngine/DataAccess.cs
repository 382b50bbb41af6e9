// Stands in for the EDD engine's managed API (Fdi.DeviceModelServices.Managed, native C++/CLI):
// what the engine's data-access calls take and give back (specifiers, results, subscriptions,
// change notifications, attributes, error details, persisted parameters).
using System;
using System.Collections.Generic;
using System.Linq;
using FdiStatusCode = Fdi.DeviceAccess.StatusCode;

namespace Fdi.DeviceModelServices.Managed
{
    /// <summary>The attribute of a node that a read or a monitored item asks for (the FDI attribute ids).</summary>
    public readonly struct AttributeType : IEquatable<AttributeType>
    {
        public static readonly AttributeType Value = new AttributeType((int)Fdi.DeviceAccess.AttributeType.Value);
        public static readonly AttributeType Label = new AttributeType((int)Fdi.DeviceAccess.AttributeType.Label);

        public AttributeType(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public static implicit operator AttributeType(Fdi.DeviceAccess.AttributeType attribute) => new AttributeType((int)attribute);

        public bool Equals(AttributeType other) => other.Id == Id;

        public override bool Equals(object obj) => obj is AttributeType other && Equals(other);

        public override int GetHashCode() => Id;

        public static bool operator ==(AttributeType left, AttributeType right) => left.Equals(right);

        public static bool operator !=(AttributeType left, AttributeType right) => !left.Equals(right);

        public override string ToString() => ((Fdi.DeviceAccess.AttributeType)Id).ToString();
    }

    /// <summary>The status of a change notification: an FDI status code that also compares with the engine's own codes.</summary>
    public readonly struct NotificationStatus
    {
        public NotificationStatus(FdiStatusCode code)
        {
            Code = code;
        }

        public FdiStatusCode Code { get; }

        public static implicit operator FdiStatusCode(NotificationStatus status) => status.Code;

        public static bool operator ==(NotificationStatus left, StatusCode right) => (left.Code == FdiStatusCode.Good) == (right == StatusCode.Good);

        public static bool operator !=(NotificationStatus left, StatusCode right) => !(left == right);

        public override bool Equals(object obj) => obj is NotificationStatus other && other.Code == Code;

        public override int GetHashCode() => Code.GetHashCode();
    }

    public sealed class VoidResult
    {
        public static readonly VoidResult Value = new VoidResult();
    }

    public sealed class InnerErrorInfo
    {
        public InnerErrorInfo(string symbolicId, string errorText, string errorLocale)
        {
            SymbolicId = symbolicId;
            ErrorText = errorText;
            ErrorLocale = errorLocale;
        }

        public string SymbolicId { get; }

        public string ErrorText { get; }

        public string ErrorLocale { get; }
    }

    public sealed class ArrayIndexRange
    {
        public ArrayIndexRange(uint startIndex, uint endIndex)
        {
            StartIndex = startIndex;
            EndIndex = endIndex;
        }

        public uint StartIndex { get; }

        public uint EndIndex { get; }
    }

    public sealed class ReadSpecifier
    {
        public ReadSpecifier(string nodePath, AttributeType attribute)
        {
            NodePath = nodePath;
            Attribute = attribute;
        }

        public string NodePath { get; }

        public AttributeType Attribute { get; }
    }

    public sealed class WriteSpecifier
    {
        public WriteSpecifier(string nodePath, Value value)
        {
            NodePath = nodePath;
            Value = value;
        }

        public string NodePath { get; }

        public Value Value { get; }
    }

    public sealed class ReadResult
    {
        public ReadResult(Value value, FdiStatusCode statusCode, DateTime sourceTimestamp, InnerErrorInfo innerErrorInfo)
        {
            Value = value;
            StatusCode = statusCode;
            SourceTimestamp = sourceTimestamp;
            InnerErrorInfo = innerErrorInfo;
        }

        public Value Value { get; }

        public FdiStatusCode StatusCode { get; }

        public DateTime SourceTimestamp { get; }

        public InnerErrorInfo InnerErrorInfo { get; }
    }

    public sealed class WriteResult
    {
        public WriteResult(FdiStatusCode resultCode, InnerErrorInfo innerErrorInfo)
        {
            ResultCode = resultCode;
            InnerErrorInfo = innerErrorInfo;
        }

        public FdiStatusCode ResultCode { get; }

        public InnerErrorInfo InnerErrorInfo { get; }
    }

    public sealed class BrowseResult
    {
        public BrowseResult(string nodePath, string name, string label)
        {
            NodePath = nodePath;
            Name = name;
            Label = label;
        }

        public string NodePath { get; }

        public string Name { get; }

        public string Label { get; }
    }

    public sealed class SubscriptionId
    {
        public SubscriptionId(uint id)
        {
            Id = id;
        }

        public uint Id { get; }

        public override bool Equals(object obj) => obj is SubscriptionId other && other.Id == Id;

        public override int GetHashCode() => (int)Id;
    }

    public sealed class MonitoredItemId
    {
        public MonitoredItemId(uint id)
        {
            Id = id;
        }

        public uint Id { get; }

        public override bool Equals(object obj) => obj is MonitoredItemId other && other.Id == Id;

        public override int GetHashCode() => (int)Id;
    }

    public sealed class CreateSubscriptionResult
    {
        public CreateSubscriptionResult(SubscriptionId id, uint revisedUpdateRate)
        {
            Id = id;
            RevisedUpdateRate = revisedUpdateRate;
        }

        public SubscriptionId Id { get; }

        public uint RevisedUpdateRate { get; }
    }

    public sealed class MonitoredItemSpecifier
    {
        public MonitoredItemSpecifier(string nodeId, AttributeType attribute)
            : this(nodeId, attribute, 0, 0)
        {
        }

        public MonitoredItemSpecifier(string nodeId, AttributeType attribute, uint clientHandle, uint samplingInterval)
        {
            NodeId = nodeId;
            Attribute = attribute;
            ClientHandle = clientHandle;
            SamplingInterval = samplingInterval;
        }

        public MonitoredItemSpecifier(string nodeId, AttributeType attribute, ArrayIndexRange range, uint clientHandle, uint samplingInterval)
            : this(nodeId, attribute, clientHandle, samplingInterval)
        {
            Range = range;
        }

        public string NodeId { get; }

        public AttributeType Attribute { get; }

        public ArrayIndexRange Range { get; }

        public uint ClientHandle { get; }

        public uint SamplingInterval { get; }
    }

    public sealed class SubscribeResult
    {
        public SubscribeResult(FdiStatusCode resultCode, MonitoredItemId monitoredItemId, uint revisedSamplingInterval)
        {
            ResultCode = resultCode;
            MonitoredItemId = monitoredItemId;
            RevisedSamplingInterval = revisedSamplingInterval;
        }

        public FdiStatusCode ResultCode { get; }

        public MonitoredItemId MonitoredItemId { get; }

        public uint RevisedSamplingInterval { get; }
    }

    public sealed class UnsubscribeResult
    {
        public UnsubscribeResult(FdiStatusCode resultCode)
        {
            ResultCode = resultCode;
        }

        public FdiStatusCode ResultCode { get; }
    }

    public sealed class ChangeNotificationData
    {
        public ChangeNotificationData(Value value, FdiStatusCode statusCode, uint clientHandle, InnerErrorInfo innerErrorInfo)
        {
            Value = value;
            StatusCode = new NotificationStatus(statusCode);
            ClientHandle = clientHandle;
            InnerErrorInfo = innerErrorInfo;
        }

        public Value Value { get; }

        public NotificationStatus StatusCode { get; }

        public uint ClientHandle { get; }

        public InnerErrorInfo InnerErrorInfo { get; }
    }

    /// <summary>A parameter that failed to commit.</summary>
    public sealed class CommitParameter
    {
        private readonly string _Name;
        private readonly string _Label;
        private readonly FdiStatusCode _Status;
        private readonly string _ErrorMessage;

        public CommitParameter(string name, string label, FdiStatusCode status, string errorMessage)
        {
            _Name = name;
            _Label = label;
            _Status = status;
            _ErrorMessage = errorMessage;
        }

        public string GetName() => _Name;

        public string GetLabel() => _Label;

        public FdiStatusCode GetStatus() => _Status;

        public string GetErrorMessage() => _ErrorMessage;
    }

    public sealed class CommitResult
    {
        private readonly FdiStatusCode _ResultCode;
        private readonly List<CommitParameter> _FailedParameters;

        public CommitResult(FdiStatusCode resultCode, IEnumerable<CommitParameter> failedParameters)
        {
            _ResultCode = resultCode;
            _FailedParameters = failedParameters.ToList();
        }

        public FdiStatusCode GetResultCode() => _ResultCode;

        public IEnumerable<CommitParameter> GetFailedParameters() => _FailedParameters;
    }

    /// <summary>A parameter value of the offline data set, as kept in the DTM's persistence.</summary>
    public sealed class Parameter
    {
        public Parameter(string nodePath, string value)
        {
            NodePath = nodePath;
            Value = value;
        }

        public string NodePath { get; }

        /// <summary>The value in its invariant text form.</summary>
        public string Value { get; }
    }
}
