using Prism.Events;

namespace Infra.Common.Events
{
    /// <summary>
    /// Connection and error state of the API calls; Action is a ResponseErrorType value.
    /// </summary>
    public class AppEvent : PubSubEvent<AppEventData> { }

    public class AppEventData
    {
        public int Action { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Published once when the server refuses the token; the payload is the server's message.
    /// </summary>
    public class RenewTokenEvent : PubSubEvent<string> { }
}
