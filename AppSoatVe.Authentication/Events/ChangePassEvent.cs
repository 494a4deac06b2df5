/*
 * Payloadless Prism event published after the newer password-change call returns StatusCode 0.
 */
using Prism.Events;

namespace AppSoatVe.Authentication.Events
{
    public class ChangePassEvent : PubSubEvent { }
}
