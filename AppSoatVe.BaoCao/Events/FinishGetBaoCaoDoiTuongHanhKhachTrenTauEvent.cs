/*
 * Prism pub/sub event carrying a BackGrndMsg to subscribers through the aggregator.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoDoiTuongHanhKhachTrenTauEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
