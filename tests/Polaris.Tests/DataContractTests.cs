using System;
using System.Collections.Generic;
using System.Linq;
using CommonData;
using Newtonsoft.Json;
using NormeZo.DataContract;
using Polaris.DataContract;
using Xunit;
using static CommonData.PolarisImports;

namespace Polaris.Tests
{
    // 010 and 032: requests as they cross the broker (serialised, read back as a plain Request, parsed).
    public class DataContractTests
    {
        /// <summary>
        /// This mirrors the broker. The request is serialised and read back as a plain Request,
        /// losing its subtype, so Parse has to rebuild the typed request.
        /// </summary>
        private static Request OverTheWire(Request request)
        {
            return JsonConvert.DeserializeObject<Request>(request.SerializeJSON());
        }

        [Fact]
        public void AcquireImageRequest_RoundTripsEveryWorkflow()
        {
            // Enum.GetValues repeats a value once for each alias. Distinct sends each value only
            // once.
            foreach (AcquireImageRequest.AcquisitionWorkflow workflow in Enum.GetValues(typeof(AcquireImageRequest.AcquisitionWorkflow)).Cast<AcquireImageRequest.AcquisitionWorkflow>().Distinct())
            {
                var sent = new AcquireImageRequest("key", "Sensor A", "42", "high", workflow, "agent");
                var received = OverTheWire(sent);
                // The workflow parameter is written for every value, including the first.
                Assert.NotEqual(string.Empty, received.Parameters["Workflow"]);

                var parsed = AcquireImageRequest.Parse(received);
                Assert.Equal(workflow, parsed.Workflow);
                Assert.Equal("42", parsed.SerialNumber);
                Assert.Equal("Sensor A", parsed.SensorType);
                Assert.Equal("high", parsed.ResolutionMode);
                Assert.Equal("agent", parsed.Sender);
            }
        }

        [Fact]
        public void Parse_ReturnsNullForOtherCommands()
        {
            var voice = OverTheWire(new VoiceCommandRequest("key") { VoiceParameters = "cancel" });
            // Parse returns null when the command is another one, and also for null input.
            Assert.Null(AcquireImageRequest.Parse(voice));
            Assert.Equal("cancel", VoiceCommandRequest.Parse(voice).VoiceParameters);
            Assert.Null(VoiceCommandRequest.Parse(OverTheWire(new HeartbeatRequest())));
            Assert.Null(PolarisStatusRequest.Parse(voice));
            Assert.Null(PolarisStateRequest.Parse(null));
        }

        [Fact]
        public void MonitorMessageConverter_CreatesTypeNamedInMessage()
        {
            var converter = new MonitorMessageConverter();
            var monitor = new RequestMonitor { Request = new VoiceCommandRequest("key") { VoiceParameters = "cancel" }, TimeStamp = DateTime.Now };
            // The converter creates the type named in the message's MessageType.
            var read = JsonConvert.DeserializeObject<IMonitorMessageType>(monitor.SerializeJSON(), converter);
            Assert.Equal("voiceCommand", Assert.IsType<RequestMonitor>(read).Request.Command);

            var subscriptions = new SubscriptionsMonitor { ActiveSubscribers = new List<SubscriberInfo> { new SubscriberInfo { Sender = "A", SubscriberID = 7 } } };
            read = JsonConvert.DeserializeObject<IMonitorMessageType>(subscriptions.SerializeJSON(), converter);
            Assert.Equal(7, Assert.IsType<SubscriptionsMonitor>(read).ActiveSubscribers.Single().SubscriberID);

            // Naming a type that is not a monitor message fails with InvalidCastException.
            Assert.Throws<InvalidCastException>(() => JsonConvert.DeserializeObject<IMonitorMessageType>("{\"MessageType\":\"System.String\"}", converter));
        }

        private static readonly List<PolarisSensor> Sensors = new List<PolarisSensor>
        {
            new PolarisSensor { SensorId = 5, SerialNumber = "12345678", ModelName = "M", ProductId = ProductId.SYDAVIA, DetectorState = DetectorState.DETECTOR_ARMED_STATE }
        };

        [Fact]
        public void PolarisStatusRequest_ParseRestoresFields()
        {
            var sent = new PolarisStatusRequest("12345678", ProductId.SYDAVIA, DetectorEvent.DEVICE_EXPOSED_EVENT, 13, ExceptionType.WARNING, ErrorCode.TIMEOUT, Sensors, new VersionInfo { SerialNumber = "12345678", GestureCap = true });
            var status = PolarisStatusRequest.Parse(OverTheWire(sent));

            Assert.Equal("12345678", status.SerialNumber);
            Assert.Equal(ProductId.SYDAVIA, status.ProductId);
            Assert.Equal(DetectorEvent.DEVICE_EXPOSED_EVENT, status.Status);
            // The numeric parameter comes back as text.
            Assert.Equal("13", status.Param);
            Assert.Equal(ExceptionType.WARNING, status.Exception);
            Assert.Equal(ErrorCode.TIMEOUT, status.Error);
            Assert.Equal(DetectorState.DETECTOR_ARMED_STATE, status.SensorList.Single().DetectorState);
            Assert.True(status.VersionInfo.GestureCap);
            // The constructor takes no key and sets the data contract's own key, which the broker
            // drops (see BrokerTests).
            Assert.Equal(PolarisDataContract.Data.ApiKey, sent.APIKey);
        }

        [Fact]
        public void PolarisStateRequest_ParseRestoresFields()
        {
            var sent = new PolarisStateRequest("12345678", ProductId.KAVOS2, DetectorState.Monitoring, Sensors, DetectorEvent.StateChanged, 22, ExceptionType.Fatal, ErrorCode.HARDWARE_ERROR);
            var state = PolarisStateRequest.Parse(OverTheWire(sent));

            // The expected members differ from those sent. Assert.Equal on enums compares values,
            // so they must share the values that were sent.
            Assert.Equal(ProductId.PolarisFocus2300, state.ProductId);
            Assert.Equal(DetectorState.Ready, state.State);
            Assert.Equal(DetectorEvent.StateChanged, state.Status);
            Assert.Equal(22, state.StatusParam);
            Assert.Equal(ExceptionType.FATAL_ERROR, state.Exception);
            Assert.Equal(ErrorCode.HARDWARE_ERROR, state.Error);
            Assert.Equal("12345678", state.SensorList.Single().SerialNumber);
        }

        [Fact]
        public void PolarisErrorRequest_ParseRestoresFields()
        {
            var sent = new PolarisErrorRequest("12345678", ExceptionType.NORMAL_ERROR, ErrorCode.NotEnoughBattery, DetectorEvent.SensorRemoved, -1, Sensors);
            var error = PolarisErrorRequest.Parse(OverTheWire(sent));

            Assert.Equal("12345678", error.SerialNumber);
            Assert.Equal(ExceptionType.NORMAL_ERROR, error.ExceptionType);
            Assert.Equal(ErrorCode.NotEnoughBattery, error.ErrorCode);
            // The sent event is expected back as a differently named member with the same value.
            Assert.Equal(DetectorEvent.DEVICE_DISCONNECTED_EVENT, error.Status);
            Assert.Equal(-1, error.Param);
            Assert.Single(error.SensorList);
        }

        [Fact]
        public void MotionStatusRequest_ParseRestoresStatus()
        {
            Assert.True(PolarisDataContract.PolarisMotionStatusRequest.Parse(OverTheWire(new PolarisDataContract.PolarisMotionStatusRequest(true))).MotionStatus);
        }

        [Fact]
        public void Struct2Dict_WritesFieldsWithEnumsAndBoolsAsNumbers()
        {
            var d = Sensors[0].Struct2Dict();
            // Enums are written as their numeric values and not as names.
            Assert.Equal("24609", d["ProductId"]);
            Assert.Equal("4", d["DetectorState"]);
            Assert.Equal("12345678", d["SerialNumber"]);
            // A bool is written as "1" for true.
            Assert.Equal("1", new VersionInfo { GestureCap = true, ManufacturerName = "", ModelName = "", SerialNumber = "", HardwareVersion = "", FirmwareVersion = "", DriverVersion = "", LibraryVersion = "", APIVersion = "" }.Struct2Dict()["GestureCap"]);
        }
    }
}
