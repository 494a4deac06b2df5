using AppSoatVe.Common.Models;
using Infra.Common.Events;
using Prism.Events;

namespace AppSoatVe.SoatVe.Events
{
    // Published by SoatVeService when a call ends; Data carries the answer, Code is SUCCESS or ERROR.
    public class FinishLoadHanhTrinhEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadToaXeByTrainEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadDSTauHanhLyEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadHanhLy_KienHangTheoTauEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadHanhLy_ListGaXuongTheoTauEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadHanhLy_ListXeTheoTauEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishHanhLy_RefuseKienHangEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadHangLe_ListGaAllEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishHangLe_RefuseDonHangEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadHangLe_DonHangTheoTauEvent : PubSubEvent<BackGrndMsg> { }

    /// <summary>
    /// Asks the seat map's station strip to bring the station into view.
    /// </summary>
    public class ScrollToHanhTrinhEvent : PubSubEvent<HanhTrinh> { }
}
