using System;
using System.Collections.Generic;
using fennoren.asdu.common.Enums;
using MessageHubCommon;

namespace fennoren.asdu.contract.v1
{
    /// <summary>
    /// UI to service: run a task for a component version. Id is "{ComponentId}_{ComponentVersion}".
    /// </summary>
    public class BeginSoftwareActionMsgV1 : HubMessageBase
    {
        /// <summary>
        /// The name passed to the base class is what MessageAgentBase dispatches on; both sides
        /// must use the same string.
        /// </summary>
        public BeginSoftwareActionMsgV1() : base("beginsoftwareaction") { }
        public SoftwareTaskTypes ActionType { get; set; }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public SoftwareStates? NextSoftwareState { get; set; }
        /// <summary>
        /// For example, ComponentId 00000000-0000-0000-0000-000000000001 with version "2.1" gives
        /// "00000000-0000-0000-0000-000000000001_2.1".
        /// </summary>
        public string Id => $"{ComponentId}_{ComponentVersion}";
    }

    public class BeginSoftwareActionResponseMsgV1 : HubMessageBase
    {
        public BeginSoftwareActionResponseMsgV1() : base("beginsoftwareactionresponse") { }
        public string Id { get; set; }
        public Guid ActionId { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// UI to service: cancel the running task with this action id.
    /// </summary>
    public class CancelSoftwareActionMsgV1 : HubMessageBase
    {
        public CancelSoftwareActionMsgV1() : base("cancelsoftwareaction") { }
        public Guid ActionId { get; set; }
    }

    public class GetFullComponentsListMsgV1 : HubMessageBase
    {
        /// <summary>
        /// Handlers match on this wire name, "getfullcomponentlist", not on the class name.
        /// </summary>
        public GetFullComponentsListMsgV1() : base("getfullcomponentlist") { }
    }

    public class GetFullComponentsListResponseMsgV1 : HubMessageBase
    {
        public GetFullComponentsListResponseMsgV1() : base("getfullcomponentlistresponse") { }
        public List<SoftwareComponent> Components { get; set; }
    }

    public class ComponentListUpdateMsgV1 : HubMessageBase
    {
        public ComponentListUpdateMsgV1() : base("componentlistupdated") { }
        public List<SoftwareComponent> Components { get; set; }
    }

    public class SoftwareProgressMsgV1 : HubMessageBase
    {
        public SoftwareProgressMsgV1() : base("softwareprogress") { }
        public Guid ActionId { get; set; }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public int Percent { get; set; }
        /// <summary>
        /// Same format as BeginSoftwareActionMsgV1.Id, so progress can be matched to the component
        /// version it belongs to.
        /// </summary>
        public string Id => $"{ComponentId}_{ComponentVersion}";
    }

    public class SoftwareStateChangedMsgV1 : HubMessageBase
    {
        public SoftwareStateChangedMsgV1() : base("softwarestatechanged") { }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public SoftwareStates State { get; set; }
        /// <summary>
        /// Same "{ComponentId}_{ComponentVersion}" format as the other messages' Id.
        /// </summary>
        public string Id => $"{ComponentId}_{ComponentVersion}";
    }

    public class SoftwareActionErrorMessageV1 : HubMessageBase
    {
        public SoftwareActionErrorMessageV1() : base("softwareactionerror") { }
        public Guid ActionId { get; set; }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Same Id format as the other messages, so an error can be tied to its component version.
        /// </summary>
        public string Id => $"{ComponentId}_{ComponentVersion}";
    }

    public class NotificationMsgV1 : HubMessageBase
    {
        public NotificationMsgV1() : base("notificationmessage") { }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
        public SoftwareNotificationType NotificationType { get; set; }
        public string NotificationMessage { get; set; }
        public string Title { get; set; }
        public SoftwareTaskTypes NextTask { get; set; }
        /// <summary>
        /// Same Id format as the other component messages.
        /// </summary>
        public string Id => $"{ComponentId}_{ComponentVersion}";
    }

    /// <summary>
    /// Service to UI: run this installer (elevated) with these arguments.
    /// </summary>
    public class RunInstallationCommandMsgV1 : HubMessageBase
    {
        public RunInstallationCommandMsgV1() : base("runinstallation") { }
        public string File { get; set; }
        public string Arguments { get; set; }
        public Guid ComponentId { get; set; }
        public string ComponentVersion { get; set; }
    }
}
