/*
 * Prism event that carries a BackGrndMsg payload through the event aggregator.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoDoanTauTheoGaEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
