/*
 * Prism event carrying a BackGrndMsg about an avatar upload outcome, raised by
 * StaffProfileService.
 */
using Infra.Common.Events;
using Prism.Events;

namespace Modules.Initialize.Events
{
    public class UpdateUserAvatar:PubSubEvent<BackGrndMsg>
    {
    }
}
