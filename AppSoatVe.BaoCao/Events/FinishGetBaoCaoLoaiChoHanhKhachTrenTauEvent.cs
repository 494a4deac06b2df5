/*
 * Prism event, resolved by type from the aggregator, with BackGrndMsg as payload.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoLoaiChoHanhKhachTrenTauEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
