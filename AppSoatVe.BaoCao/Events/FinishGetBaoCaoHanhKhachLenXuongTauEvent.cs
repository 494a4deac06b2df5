/*
 * Prism event class whose subscribers receive a BackGrndMsg payload when it is published.
 */
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class FinishGetBaoCaoHanhKhachLenXuongTauEvent : PubSubEvent<BackGrndMsg>
    {
    }
}
