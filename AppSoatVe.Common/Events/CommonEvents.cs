/*
 * Declares the Prism event types that parts of the app publish and subscribe to through an event
 * aggregator. Completion notices of the background jobs each carry a BackGrndMsg. A few signals
 * carry nothing. The remaining events carry one value: a version flag, a login error text, a
 * logout flag or a message record. None of the classes adds members, so a subscriber hears an
 * event only if it names the same class as the publisher.
 */
using Infra.Common.Events;
using Infra.MessageQueue;
using Prism.Events;

namespace AppSoatVe.Common.Events
{
    // Outcomes of the background jobs; the payload's Code is "SUCCESS" or "ERROR" (see BackGrndMsg).
    public class FinishNapDanhMucDoiTuongEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishNapDanhMucLoaiChoEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishNapDanhMucCongViecEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishTimKiemVeEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLogLichSuSoatVeEvent : PubSubEvent<BackGrndMsg> { }
    /// <summary>
    /// This is a separate event from FinishLogLichSuSoatVeEvent. Subscriptions are keyed by event
    /// class, so a subscriber to one never receives the other, however alike their names read.
    /// </summary>
    public class FinishLogListLichSuSoatVeEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetSettingsEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetDSTauByGaEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishLoadLichSuSoatVeEvent : PubSubEvent<BackGrndMsg> { }
    /// <summary>
    /// Likewise kept apart from FinishLoadLichSuSoatVeEvent; the two are never interchangeable.
    /// </summary>
    public class FinishLoadLichSuSoatVeAllEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetDSYeuCauSoatVeEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishNapDuLieuEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetDSNhanVienPhanCongEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishPhanCongLamViecEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetVeBoSungByIDEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishCheckHanhLyEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishGetPhanCongCongViecEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishChangePassWordEvent : PubSubEvent<BackGrndMsg> { }
    public class FinishInformNewDeviceEvent : PubSubEvent<BackGrndMsg> { }

    // Signals without a payload.
    public class StartNapDuLieuServiceEvent : PubSubEvent { }
    public class Start_InitApp : PubSubEvent { }
    public class UpdateSoYeuCauMoiTextEvent : PubSubEvent { }
    public class UpdateTitleMasterPageEvent : PubSubEvent { }

    /// <summary>
    /// True when the installed version is the latest.
    /// </summary>
    public class UpdateAppVersionEvent : PubSubEvent<bool> { }

    /// <summary>
    /// The message to show on the login page.
    /// </summary>
    public class LoginErrorEvent : PubSubEvent<string> { }

    public class DoLogout : PubSubEvent<bool> { }

    public class MessageEvent : PubSubEvent<MessageRecord> { }
}
