namespace Infra.MessageQueue
{
    /// <summary>
    /// A chat message passed on through MessageEvent.
    /// </summary>
    public class MessageRecord
    {
    }
}
