/*
 * Drives one DTM instance through its device-facing services and checks both the answers it
 * returns and what the device and frame recorded. Each test builds a fresh `Dtm` in a `using`
 * block, gets a frame component from it, creates a device model instance on it and releases that
 * instance at the end. Online tests first bring the instance online with `Dtm.GoOnline`, then send
 * FDI request messages through `Dtm.Send` or call the Begin/End pairs of the online, hardware and
 * reporting interfaces. Results are checked against the device's recorded commands and stored
 * values, the channel's connect history and the frame's audit trail and UI events. One test
 * exercises the subscription id mapper on its own, with no DTM.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Fdi;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdt;
using Fdt.Dtm;
using Fdt.Communication;
using Fdt.Dtm.CommonComponent.Contract;
using Xunit;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;

namespace ZenbeFen.FdiDtm.Tests
{
    /// <summary>
    /// The DTM instance with the device: connect and disconnect, parameters through the EDD engine (stand-in) with
    /// their transactions to the stand-in HART device, methods, up/download, device status, scan and report.
    /// </summary>
    public sealed class OnlineTests
    {
        /// <summary>
        /// Wraps one value read of a node into the single-item list that read requests take;
        /// `online` selects the device value or the dataset value.
        /// </summary>
        private static FdiList<ReadSpecifier> Read(string node, bool online) =>
            new FdiList<ReadSpecifier>(new[] { new ReadSpecifier(new NodeSpecifier(node, online), AttributeType.Value, null) });

        /// <summary>
        /// Same as `Read`, but for one write of `value`; the final null argument is passed as is.
        /// </summary>
        private static FdiList<WriteSpecifier> Write(string node, bool online, DataValue value) =>
            new FdiList<WriteSpecifier>(new[] { new WriteSpecifier(new NodeSpecifier(node, online), value, null) });

        [Fact]
        public void Connect_and_disconnect_through_the_parent_channel()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);

                Dtm.GoOnline(deviceModel, component);
                // The device was identified (command 0) and passed the device type check.
                Assert.Contains(0, dtm.Device.Commands);
                Assert.Equal(DeviceTypeCheckResult.ContinueWithDeviceTypeMismatch, Assert.Single(component.Channel.DeviceTypeCheckResults));

                // Calling End right after Begin, with no callback or state, makes the stop
                // synchronous for the test.
                deviceModel.CommunicationController.EndStopCommunication(deviceModel.CommunicationController.BeginStopCommunication(null, null, null));
                // The channel may disconnect after the stop returns, so the test polls with
                // `WaitFor` instead of checking once.
                Assert.True(Dtm.WaitFor(() => !component.Channel.IsConnected));
                // Exactly one disconnect: a second one would show the stop closed the channel
                // twice.
                Assert.Equal(1, component.Channel.Disconnects);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Device_of_another_type_is_refused_at_the_type_check()
        {
            using (var dtm = new Dtm())
            {
                // Builds the component by hand so its parent channel carries a HART device whose
                // identity differs from the DTM's own device type.
                var other = new FrameHost.Frame.FrameComponent(dtm.RootPath, (Guid)dtm.DeviceType, new FrameHost.Frame.ParentChannel(new FrameHost.Frame.HartDevice(0x26, 0x11, 1)), dtm.Logger);
                // The frame is set quiet for this hand-built component.
                other.Frame.Quiet = true;
                // Registers the device types read from the DTM's configuration with the hand-built
                // component before an instance is created on it.
                other.AddDeviceTypes(dtm.NewConfiguration().GetDeviceTypes(null));
                var deviceModel = dtm.NewInstance(other);

                // Only starts communication; unlike `GoOnline`, nothing here waits for success,
                // because the type check is expected to fail.
                deviceModel.CommunicationController.StartCommunication(ConnectMode.StayConnected);

                // Both conditions must hold together: the check answered Abort, and the refused
                // connection was closed exactly once.
                Assert.True(Dtm.WaitFor(() => other.Channel.DeviceTypeCheckResults.Contains(DeviceTypeCheckResult.Abort) && other.Channel.Disconnects == 1));
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Unreachable_device_leaves_the_dtm_offline_with_the_reason()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                component.Channel.Unreachable = true;
                var deviceModel = dtm.NewInstance(component);
                // Unwraps the FDT proxy to reach the communication manager that owns the
                // connection monitor; the cast throws if either layer is a different type.
                var manager = (CommunicationManager)((FdtLayer.CommunicationControllerProxy)deviceModel.CommunicationController).CommunicationController;

                deviceModel.CommunicationController.StartCommunication(ConnectMode.AutoConnectOnDemand);
                // The monitor is opened after the start, so it sees the state the failed
                // connection attempt leaves behind.
                var monitor = manager.OpenDeviceConnectionMonitor();

                // While no offline reason is set yet, `?.` yields null, the comparison is false
                // and polling goes on.
                Assert.True(Dtm.WaitFor(() => monitor.State.OfflineReason?.ReasonType == CommunicationManagement.OfflineReasonType.CommunicationErrors));
                Assert.True(monitor.State.IsOffline);
                // A read on a DTM that could not connect still returns a result; the failure shows
                // only in its status code.
                var read = Dtm.Send<FdiList<ReadResult>>(deviceModel, new FdiDeviceModelReadRequestMessage(EditContextReference.OnlineParameters, Read("/ParameterSet/tag", true), false, 0));
                Assert.NotEqual(StatusCode.Good, Assert.Single(read).StatusCode);
                // The monitor is closed before the instance is released, in the reverse order of
                // opening.
                manager.CloseDeviceConnectionMonitor(monitor);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Online_parameters_are_read_and_written_on_the_device()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                Dtm.GoOnline(deviceModel, component);

                var read = Dtm.Send<FdiList<ReadResult>>(deviceModel, new FdiDeviceModelReadRequestMessage(EditContextReference.OnlineParameters, Read("/ParameterSet/tag", true), false, 0));
                // TT-100 is the tag the device holds at the start; the next assertion checks that
                // reading it sent command 20 to the device.
                Assert.Equal("TT-100", Assert.Single(read).Value.Value);
                Assert.Contains(20, dtm.Device.Commands);

                // The value goes in as a double, but the device stores damping as a float; 2.5 is
                // exact in both, so the float comparison on the next line holds.
                var written = Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(EditContextReference.OnlineParameters, Write("/ParameterSet/damping", true, new DoubleValue(2.5)), false));
                Assert.Equal(StatusCode.Good, Assert.Single(written).ResultCode);
                Assert.Equal(2.5f, dtm.Device.Damping);

                // The primary variable is measured, not set.
                var refused = Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(EditContextReference.OnlineParameters, Write("/ParameterSet/PV", true, new FloatValue(1f)), false));
                Assert.Equal(StatusCode.Bad_NotWritable, Assert.Single(refused).ResultCode);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Edit_context_changes_reach_the_device_only_when_committed()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                Dtm.GoOnline(deviceModel, component);

                // A new edit context is layered on the online parameters; the fresh Guid keeps
                // each creation request distinct.
                var created = Dtm.Send<FdiDeviceModelBeginCreateEditContextMessageResult>(deviceModel, new FdiDeviceModelCreateEditContextRequestMessage(EditContextReference.OnlineParameters, Guid.NewGuid()));
                var editContext = new EditContextReference(created.EditContextId, created.EditContextType);
                Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(editContext, Write("/ParameterSet/tag", true, new StringValue("TT-300")), false));
                // After the write into the context, the device still holds the old tag.
                Assert.Equal("TT-100", dtm.Device.LongTag);
                var inContext = Dtm.Send<FdiList<ReadResult>>(deviceModel, new FdiDeviceModelReadRequestMessage(editContext, Read("/ParameterSet/tag", true), false, 0));
                // A read through the same context sees its pending value instead of the device's.
                Assert.Equal("TT-300", Assert.Single(inContext).Value.Value);

                // Only the commit pushes the pending tag to the device and adds the change to the
                // frame's audit trail.
                var commit = Dtm.Send<EditContextCommitResult>(deviceModel, new FdiDeviceModelCommitEditContextRequestMessage(editContext, true));

                Assert.Equal(StatusCode.Good, commit.ResultCode);
                Assert.Equal("TT-300", dtm.Device.LongTag);
                Assert.Contains("changed parameters", component.Frame.AuditTrailEntries);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Browse_lists_the_parameters_of_the_device_model()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);

                // Browsing reads the offline parameter tree, so this test never goes online.
                var nodes = Dtm.Send<FdiList<BrowseResult>>(deviceModel, new FdiDeviceModelBrowseRequestMessage(EditContextReference.OfflineParameters, new NodeSpecifier("/ParameterSet", false)));

                Assert.Contains(nodes, n => n.NodePath == "/ParameterSet/tag" && n.Label == "Tag");
                Assert.Contains(nodes, n => n.NodePath == "/ParameterSet/damping");
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Subscribed_parameters_are_notified_until_unsubscribed()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                var subscriptionId = new SubscriptionId(500);

                var created = Dtm.Send<FdiDeviceModelBeginCreateSubscriptionMessageResult>(deviceModel, new FdiDeviceModelCreateSubscriptionRequestMessage(EditContextReference.OfflineParameters, 500, subscriptionId));
                // Client handle 7 is the value the data change callback must carry back.
                var items = new FdiList<MonitoredItemSpecifier>(new[] { new MonitoredItemSpecifier(new NodeSpecifier("/ParameterSet/tag", false), AttributeType.Value, null, 7, 500) });
                var subscribed = Assert.Single(Dtm.Send<FdiList<SubscribeResult>>(deviceModel, new FdiDeviceModelSubscribeRequestMessage(created.SubscriptionId, items, false)));
                Assert.Equal(StatusCode.Good, subscribed.ResultCode);

                // Notifications arrive as UI events on the frame at some later time, hence the
                // polling wait before reading the first one.
                Assert.True(Dtm.WaitFor(() => component.Frame.UiEvents.OfType<FdiDeviceModelDataChangeCallbackEventMessage>().Any()));
                var notification = component.Frame.UiEvents.OfType<FdiDeviceModelDataChangeCallbackEventMessage>().First();
                Assert.Equal(7u, notification.Values.Single().ClientHandle);

                // Unsubscribing takes the monitored item id returned by the subscribe call, not
                // the client handle.
                var unsubscribed = Dtm.Send<FdiList<UnsubscribeResult>>(deviceModel, new FdiDeviceModelUnsubscribeRequestMessage(created.SubscriptionId, new FdiList<MonitoredItemId>(new[] { subscribed.MonitoredItemId })));
                Assert.Equal(StatusCode.Good, Assert.Single(unsubscribed).ResultCode);
                Dtm.Send<FdiDeviceModelBeginDeleteSubscriptionMessageResult>(deviceModel, new FdiDeviceModelDeleteSubscriptionRequestMessage(created.SubscriptionId));
                // After the subscription is deleted its id is unknown, and subscribing with it
                // throws instead of returning a failed result.
                Assert.Throws<FdiInvalidSubscriptionIdException>(() => Dtm.Send<FdiList<SubscribeResult>>(deviceModel, new FdiDeviceModelSubscribeRequestMessage(created.SubscriptionId, items, false)));
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Subscription_registered_during_a_lookup_waits_for_the_lookup_to_end()
        {
            var mapper = new FdiLayer.DeviceModelServices.DmsHostIdMapping.SubscriptionIdMapper();
            // Each id wraps the same host subscription id and the same managed subscription id 1,
            // so every registered entry matches the lookup of 1 and only the predicate tells them
            // apart.
            FdiLayer.DeviceModelServices.DmsHostIdMapping.DmsHostSubscriptionId NewId(string instanceId) => new FdiLayer.DeviceModelServices.DmsHostIdMapping.DmsHostSubscriptionId(
                instanceId, new SubscriptionId(500), new Fdi.DeviceModelServices.Managed.CreateSubscriptionResult(new Fdi.DeviceModelServices.Managed.SubscriptionId(1), 500));
            var first = NewId("a");
            var second = NewId("b");
            mapper.Register(first);
            mapper.Register(second);

            // While the lookup is at the first entry, another thread registers a subscription.
            var hostId = mapper.GetHostId(1, item =>
            {
                // The registration runs on another thread and is given at most 500 ms, so a
                // `Register` that waits for the lookup to finish cannot stall the test.
                if (item == first)
                    System.Threading.Tasks.Task.Run(() => mapper.Register(NewId("c"))).Wait(500);
                // Rejecting the first entry forces the lookup to move past the point where the new
                // entry was added.
                return item != first;
            });

            // The lookup must still reach the second entry and return that entry's host id.
            Assert.Same(second.HostId, hostId);
        }

        [Fact]
        public void Device_method_runs_on_the_device()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                Dtm.GoOnline(deviceModel, component);

                // Invokes the SelfTest action on the online parameters; its result value is the
                // message the method returns.
                var result = Dtm.Send<DataValue>(deviceModel, new FdiDeviceModelInvokeActionRequestMessage(3000, Guid.NewGuid(), EditContextReference.OnlineParameters, new NodeSpecifier("/ActionSet/SelfTest", true)));

                Assert.Equal("Self test done", result.Value);
                // Command 41 in the device's log shows the action reached the device.
                Assert.Contains(41, dtm.Device.Commands);
                Assert.Contains("method finished", component.Frame.AuditTrailEntries);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Upload_takes_the_device_values_into_the_dataset_and_download_writes_them_back()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                Dtm.GoOnline(deviceModel, component);
                // Changing the tag on the device itself, after going online, lets the upload be
                // told apart from the starting value TT-100.
                dtm.Device.LongTag = "UPLOADED";

                // Upload copies device values into the offline dataset; the Begin/End pair with
                // empty callbacks runs it synchronously.
                deviceModel.OnlineOperations.EndReadDataFromDevice(deviceModel.OnlineOperations.BeginReadDataFromDevice((p, s) => { }, null, null));

                var offline = Dtm.Send<FdiList<ReadResult>>(deviceModel, new FdiDeviceModelReadRequestMessage(EditContextReference.OfflineParameters, Read("/ParameterSet/tag", false), false, 0));
                Assert.Equal("UPLOADED", Assert.Single(offline).Value.Value);
                // The upload also leaves the persisted device settings in the component's instance
                // data.
                Assert.True(component.Dataset.InstanceData.ContainsKey("iDTM.FDI.DeviceSettings.Persistence"));

                // The new tag is written to the offline dataset only; the download on the next
                // line carries it to the device.
                Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(EditContextReference.OfflineParameters, Write("/ParameterSet/tag", false, new StringValue("DOWNLOADED")), false));
                deviceModel.OnlineOperations.EndWriteDataToDevice(deviceModel.OnlineOperations.BeginWriteDataToDevice((p, s) => { }, null, null));

                Assert.Equal("DOWNLOADED", dtm.Device.LongTag);
                // Command 22 in the device's log shows the download wrote the tag.
                Assert.Contains(22, dtm.Device.Commands);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Device_status_follows_the_device_health()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                Dtm.GoOnline(deviceModel, component);

                // The first status read is taken before the health status is changed, so the two
                // reads compare the states before and after.
                var good = deviceModel.OnlineOperations.EndReadDeviceStatus(deviceModel.OnlineOperations.BeginReadDeviceStatus((p, s) => { }, null, null));
                dtm.Device.HealthStatus = 0x01;
                var failed = deviceModel.OnlineOperations.EndReadDeviceStatus(deviceModel.OnlineOperations.BeginReadDeviceStatus((p, s) => { }, null, null));

                Assert.Equal(StatusFlag.Good, good.StatusFlag);
                Assert.Equal(StatusFlag.Failure, failed.StatusFlag);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Hardware_scan_identifies_the_connected_device()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                // The scan is started only after communication has been started on demand.
                deviceModel.CommunicationController.StartCommunication(ConnectMode.AutoConnectOnDemand);
                // The protocol id to scan with comes from the first bus category of the DTM's
                // device type.
                var protocolId = component.GetDeviceType((Guid)dtm.DeviceType).BusCategories.First().ProtocolId;

                var scanInfo = deviceModel.HardwareInformation.EndHardwareScan(deviceModel.HardwareInformation.BeginHardwareScan(protocolId, (p, s) => { }, null, null));

                // `IsType` fails unless the scan answered with HART-specific scan info.
                var hart = Assert.IsType<DeviceScanInfo<Fdt.Datatypes.Hart.HartDeviceScanInfo>>(scanInfo).ProtocolSpecificScanInfo;
                Assert.Equal(Dtm.Manufacturer, hart.ManufacturerIdentificationCode);
                Assert.Equal(Dtm.DeviceTypeCode, hart.DeviceTypeCode);
                Dtm.Release(deviceModel);
            }
        }

        [Fact]
        public void Report_of_each_menu_function_shows_its_menu_with_the_offline_values()
        {
            using (var dtm = new Dtm())
            {
                var component = dtm.NewComponent();
                var deviceModel = dtm.NewInstance(component);
                var folder = Path.Combine(dtm.DataPath, "reports");
                // Damping 2.5 is written offline so the report, built from offline values, has a
                // known value to show.
                Dtm.Send<FdiList<WriteResult>>(deviceModel, new FdiDeviceModelWriteRequestMessage(EditContextReference.OfflineParameters, Write("/ParameterSet/damping", false, new DoubleValue(2.5)), false));

                // One report per function that shows a device menu, under the function's id (About has none).
                var functionIds = component.Frame.Functions.FunctionItems.OfType<Fdt.Dtm.Functions.UiFunction>().Where(f => !f.Hidden).Select(f => f.FunctionId);
                // Both sides are sorted so that only the set of ids is compared: report types must
                // match the visible UI functions, without id 1.
                Assert.Equal(functionIds.Where(id => id != 1).OrderBy(id => id), deviceModel.Reporting.Reports.ReportTypes.Select(r => r.Id).OrderBy(id => id));
                // Report type 6 is generated into the reports folder; the trailing separator is
                // part of the folder URI that is passed.
                var file = deviceModel.Reporting.EndGenerateReport(deviceModel.Reporting.BeginGenerateReport(6, new Uri(folder + Path.DirectorySeparatorChar), (p, s) => { }, null, null));

                // The report is XHTML, so every element lookup needs this namespace.
                XNamespace xhtml = "http://www.w3.org/1999/xhtml";
                var body = XDocument.Load(file).Root.Element(xhtml + "body");
                Assert.Equal("Test Transmitter", body.Element(xhtml + "h1").Value);
                var menu = body.Element(xhtml + "ul").Element(xhtml + "li");
                // Each list item starts with an XML comment naming the kind and name of the item,
                // which the test uses to find items.
                Assert.Equal("MENU:offline_root_menu", menu.Nodes().OfType<XComment>().First().Value);
                Assert.Equal("Offline", Label(menu));
                // `Single` fails if the damping variable is missing from the menu or appears more
                // than once.
                var damping = menu.Element(xhtml + "ul").Elements(xhtml + "li").Single(li => li.Nodes().OfType<XComment>().First().Value == "VARIABLE:damping");
                Assert.Equal("Damping", Label(damping));
                // The first table row holds the value and its unit as two cells.
                Assert.Equal(new[] { "2.5", "s" }, damping.Element(xhtml + "table").Element(xhtml + "tr").Elements(xhtml + "td").Select(td => td.Value));
                // Report id 1 is not among the report types, so generating it must fail.
                Assert.ThrowsAny<Exception>(() => deviceModel.Reporting.EndGenerateReport(deviceModel.Reporting.BeginGenerateReport(1, new Uri(folder), (p, s) => { }, null, null)));
                Dtm.Release(deviceModel);
            }

            // Finds the one span titled label inside an item and returns its text; the namespace
            // is written inline in expanded form.
            string Label(XElement item) => (string)item.Elements("{http://www.w3.org/1999/xhtml}span").Single(span => (string)span.Attribute("title") == "label");
        }
    }
}
