/*
 * Prism pub/sub event whose payload is a BackGrndMsg, obtained from IEventAggregator.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoDoanTauTongHopEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
