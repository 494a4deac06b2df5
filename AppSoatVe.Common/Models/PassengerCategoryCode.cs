namespace AppSoatVe.Common.Models
{
    /// <summary> Enum xác định giá trị cần gán vào để xác định loại đối tượng </summary>
    public enum PassengerCategoryCode
    {
        /// <summary>
        /// Sentinel for "no category chosen", kept negative so it never collides with a real code;
        /// every other member starts at 1.
        /// </summary>
        Empty = -1,
        /// <summary>
        /// Values are explicit and non-contiguous (4, 11, 20, 26 to 30 unused), so they must match
        /// the codes exchanged with the server; never renumber or reuse a gap.
        /// </summary>
        Whole = 1,
        Half = 2,
        CvCard = 3,
        DorvozaPensioner = 5,
        Foreigner = 6,
        Children = 7,
        VnahMother = 8,
        InjuredSoldier = 9,
        UniversityAttendee = 10,
        VoucherCard = 12,
        VeryOld = 13,
        Gdtvr = 14,
        CvCard50 = 15,
        Other = 16,
        UdDsdp = 17,
        UdHsdp = 18,
        Disabilitity = 19,
        HoatDongCachMang = 21,
        DioxinVictim = 22,//nạn nhân chất độc da cam.
        NganhDS = 23,//Đại sứ, công sứ, lãnh sự nước ngoài được hưởng chế độ ưu đãi, miễn trừ ngoại giao theo tập quán quốc tế
        /// <summary>
        /// Codes 31 to 48 form nine groups of three by trip type (round trip, one way, through
        /// journey, each with and without official order), each split by yearly rider volume over
        /// 20,000, 10,000 to under 20,000, and under 10,000.
        /// </summary>
        TaptheGiamKhac = 24,//Diện thân nhân tập thể GiamKhac đang huởng chế độ hiện tại
        DVCongDoan = 25,//Hưởng giá ưu đãi công đoàn Viên chức Việt Nam
        DsGt20 = 31,//Doanh nghiệp(khứ hồi), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        DsBetween10n20 = 32,//Doanh nghiệp(khứ hồi), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        DsLt10 = 33,//Doanh nghiệp(khứ hồi), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        Cp1Gt20 = 34,//Doanh nghiệp(1 chiều), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        Cp1Between10n20 = 35,//Doanh nghiệp(1 chiều), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        Cp1Lt10 = 36,//Doanh nghiệp(1 chiều), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        Cp2Gt20 = 37,//Doanh nghiệp(liên vận), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        Cp2Between10n20 = 38,//Doanh nghiệp(liên vận), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        Cp2Lt10 = 39,//Doanh nghiệp(liên vận), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        DsGt20Cl = 40,//Doanh nghiệp(khứ hồi công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        DsBetween10n20Cl = 41,//Doanh nghiệp(khứ hồi công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        DsLt10Cl = 42,//Doanh nghiệp(khứ hồi công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        Cp1Gt20Cl = 43,//Doanh nghiệp(1 chiều công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        Cp1Between10n20Cl = 44,//Doanh nghiệp(1 chiều công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        /// <summary>
        /// Name carries a trailing 45 unlike its siblings; keep it, since renaming changes the text
        /// form of the value if it is ever serialized by name.
        /// </summary>
        Cp1Lt10Cl45 = 45,//Doanh nghiệp(1 chiều công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        Cp2Gt20Cl = 46,//Doanh nghiệp(liên vận công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm lớn hơn 20.000 người.
        Cp2Between10n20Cl = 47,//Doanh nghiệp(liên vận công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm từ 10.000 đến dưới 20.000 người.
        Cp2Lt10Cl = 48,//Doanh nghiệp(liên vận công lệnh), Số lượng người sử dụng đường sắt cho mục đích kinh doanh hàng năm đến dưới 10.000 người
        Cbnvds = 49,//Cán bộ công nhân viên Đường sắt (khứ hồi)
        Cbnvdshn = 50,//Cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi)
        /// <summary>
        /// Codes 51 to 56 form two groups of three split by ticket count: 10 to 50, 51 to 100, 100
        /// and up.
        /// </summary>
        TTCBNVDSBetween10n50 = 51,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 10 đến 50 tấm vé
        TTCBNVDSBetween51n100 = 52,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 51 đến 100 tấm vé
        TTCBNVDStu100 = 53,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 100 tấm vé trở lên
        TTCBNVCTVTBetween10n50 = 54,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 10 đến 50 tấm vé
        TTCBNVCTVTBetween51n100 = 55,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 51 đến 100 tấm vé
        TTCBNVCTVTtu100 = 56,//Thân nhân cán bộ công nhân viên Đường sắt/hưu nghỉ với Đường sắt (khứ hồi) theo từ 100 tấm vé trở lên
    }
    /// <summary>
    /// Members take implicit values from 0, so inserting or reordering changes the stored numbers.
    /// </summary>
    public enum UploadValidationLogsStatus
    {
        Done,
        InProgress,
        Fetching,
        None
    }
    /// <summary>
    /// Implicit values start at 0 in declared order; append new methods at the end.
    /// </summary>
    public enum ValidatedMethod
    {
        QRCode,
        DirectKey
    }
    /// <summary>
    /// Implicit values start at 0 in declared order; append new locations at the end.
    /// </summary>
    public enum ValidationLocation
    {
        Station,
        Train,
        AutoGate
    }
}
