/*
 * Receives data change notifications from the managed device model services side and converts each
 * one into an FDI ChangeNotificationData. It then passes the converted batch, tagged with the FDI
 * subscription id it was created with, to a handler supplied by the owner. An optional transform
 * can rewrite each converted item before it is added. Conversion failures are logged rather than
 * thrown, so one bad value does not stop the batch.
 */
namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices
{
  using System;
  using System.Collections.Generic;

  using ZenbeFen.FdiDtm.FdiLayer.Extensions;

  using Fdi;
  using Fdi.DeviceAccess;

  using JetBrains.Annotations;

  using Managed = Fdi.DeviceModelServices.Managed;

  internal class DataChangeCallbackHandler : Managed.IDataChangeCallback
  {
    /// <summary>
    /// Receives the whole converted batch once per OnDataChanged call.
    /// </summary>
    private readonly Action<SubscriptionId, FdiList<ChangeNotificationData>> _OnDataChangedHandler;

    private readonly Action<object, Exception, string> _LogError;
    /// <summary>
    /// Despite its name, this is a transform rather than a filter. Whatever it returns, including
    /// null, is what gets added to the batch.
    /// </summary>
    private readonly Func<SubscriptionId, ChangeNotificationData, ChangeNotificationData> _ChangeNotificationDataPredicate;

    public SubscriptionId FdiSubscriptionId { get; private set; }

    /// <summary>
    /// The managed id is not known at construction, so it is settable and assigned afterwards.
    /// OnDataChanged does not read it.
    /// </summary>
    public Managed.SubscriptionId ManagedSubscriptionId { get; set; }

    public DataChangeCallbackHandler(SubscriptionId subscriptionId, [NotNull] Action<SubscriptionId, FdiList<ChangeNotificationData>> onDataChangedHandler, [NotNull] Action<object, Exception, string> logError, Func<SubscriptionId, ChangeNotificationData, ChangeNotificationData> changeNotificationDataPredicate = null )
    {
      FdiSubscriptionId = subscriptionId;
      _OnDataChangedHandler = onDataChangedHandler;
      _LogError = logError;
      // Without a supplied transform, the identity function is used, so each converted item passes
      // through unchanged.
      _ChangeNotificationDataPredicate = changeNotificationDataPredicate ?? ( (sId, data) => data );
    }

    public void OnDataChanged(Managed.SubscriptionId subscriptionId, IEnumerable<Managed.ChangeNotificationData> values)
    {
      var notifDataSet = new FdiList<ChangeNotificationData>();
      foreach ( var newNotificationData in values )
      {
        // Null entries are skipped, so the batch can be shorter than the input or empty.
        if ( newNotificationData == null )
        {
          continue;
        }

        Fdi.DataTypes.DataValue convertedDataValue = null;
        InnerErrorInfo convertedInnerErrorInfo = null;
        // If converting Value throws, InnerErrorInfo is never converted and both stay null. If
        // only the second conversion throws, the converted value is kept. In both cases the item
        // is still built and added.
        try
        {
          convertedDataValue = newNotificationData.Value.ToFdiDataValue();
          convertedInnerErrorInfo = newNotificationData.InnerErrorInfo.ToFdiInnerErrorInfo();
        }
        catch ( Exception ex )
        {
          _LogError( this, ex, $"Failed to convert DMS->FDI {nameof( ChangeNotificationData )}." );
        }

        // Both timestamps are taken from the local clock at conversion time, not from the incoming
        // notification. StatusCode and ClientHandle are copied across.
        var convertedData = new ChangeNotificationData( convertedDataValue ,
                                                        newNotificationData.StatusCode ,
                                                        DateTime.Now ,
                                                        DateTime.Now ,
                                                        newNotificationData.ClientHandle ,
                                                        convertedInnerErrorInfo );
        convertedData = _ChangeNotificationDataPredicate( FdiSubscriptionId, convertedData );
        notifDataSet.Add( convertedData );
      }

      // The handler runs even when the batch is empty. It always receives FdiSubscriptionId; the
      // subscriptionId parameter of this method is not used.
      _OnDataChangedHandler( FdiSubscriptionId, notifDataSet );
    }
  }
}
