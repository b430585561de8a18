/*
 * Prism pub-sub event types that let views and view models talk without holding references to each
 * other. Each class is only a key for IEventAggregator.GetEvent, and its type argument is the
 * payload subscribers receive. StartRunMonitorMessage carries no payload.
 */
using System.Collections.Generic;
using Prism.Events;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Common.MessageEvents
{
    public class UpdateReceivedEventMessage : PubSubEvent<GridItemEventResult> { }
    public class UpdateAlarmEventMessage : PubSubEvent<GridItemEventResult> { }
    public class UpdateLastAlarmEvent : PubSubEvent<GridItemEventResult> { }
    public class SelectAlarmEventMessage : PubSubEvent<GridItemEventResult> { }
    public class SelectQueryEventMessage : PubSubEvent<GridItemEventResult> { }
    public class UpdateEventDominFreqMessage : PubSubEvent<int> { }
    public class UpdateEventFrequencyEvent : PubSubEvent<int> { }
    public class UpdateSearchEventMessage : PubSubEvent<List<GridItemEventResult>> { }
    /// <summary>Payload: the event time.</summary>
    public class ShowWavesEvent : PubSubEvent<string> { }
    public class UpdateCanvasChildrenMessage : PubSubEvent<string> { }
    public class StartRunMonitorMessage : PubSubEvent { }
}
