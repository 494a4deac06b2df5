/*
 * Prism event carrying a BackGrndMsg about a profile save outcome, raised by StaffProfileService.
 */
using Infra.Common.Events;
using Prism.Events;

namespace Modules.Initialize.Events
{
    public class UpdateUserInfo: PubSubEvent<BackGrndMsg>
    {

    }
}
