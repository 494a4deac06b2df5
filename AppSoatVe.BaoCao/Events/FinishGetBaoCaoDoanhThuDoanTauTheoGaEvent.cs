/*
 * Prism event type, keyed by its class, that carries a BackGrndMsg message.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoDoanhThuDoanTauTheoGaEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
