namespace Microsoft.LiveMeeting
{
    using System;

    // Event types; the number is the event id in the system event log
    public enum LMEventType
    {
        EventTypeClientStart = 1,
        EventTypeClientStop,
        EventTypeJoinClicked,
        EventTypeJoin,
        EventTypeHost,
        EventTypeConsumer,
        EventTypePresentationEnds,
        EventTypeAbort,
        EventTypeException,
        ACCOUNT_ACTIVATED = 100,
        ACCOUNT_CREATED,
        ACCOUNT_DEACTIVATED,
        ACCOUNT_DELETED,
        ACCOUNT_PASSWORD_CHANGED,
        ACCOUNT_UPDATED,
        TICKET_DENIED,
        TICKET_GRANTED,
        PORTAL_CONFIGURATION_UPDATED
    }

    // Event type masks of the loggers; exceptions are logged under EventCritical
    [Flags]
    public enum EventTypes
    {
        EventClientStart = 0x1,
        EventClientStop = 0x2,
        EventJoinClicked = 0x4,
        EventJoin = 0x8,
        EventEstablish = 0x10,
        EventPresentationEnd = 0x20,
        EventAbort = 0x40,
        EventException = 0x80,
        EventCritical = 0x100,
        ACCOUNT_ACTIVATED = 0x200,
        ACCOUNT_CREATED = 0x400,
        ACCOUNT_DEACTIVATED = 0x800,
        ACCOUNT_DELETED = 0x1000,
        ACCOUNT_PASSWORD_CHANGED = 0x2000,
        ACCOUNT_UPDATED = 0x4000,
        TICKET_DENIED = 0x8000,
        TICKET_GRANTED = 0x10000,
        PORTAL_CONFIGURATION_UPDATED = 0x20000
    }

    // A logged event with its parameters
    public class LMEvent
    {
        private LMEventType eventType;
        private ParamList paramList;

        public LMEvent(LMEventType eventType, ParamList paramList)
        {
            this.eventType = eventType;
            this.paramList = paramList;
        }

        public LMEventType EventType { get { return eventType; } }

        // The event's text from Resources with its parameters
        public override string ToString()
        {
            return LMException.GetText("Event_" + eventType.ToString()) + paramList.ToString();
        }
    }
}
