/*
 * Prism pub/sub event type with a BackGrndMsg message as its payload.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoSuatAnTrenDoanTauEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
