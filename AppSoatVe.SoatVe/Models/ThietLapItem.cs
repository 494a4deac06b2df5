using AppSoatVe.Common.Models;

namespace AppSoatVe.SoatVe.Models
{
    /// <summary>
    /// A row of the settings list; a tap acts by Type.
    /// </summary>
    public class ThietLapItem : BaseModel
    {
        public string TieuDe { get; set; }
        public string GhiChu { get; set; }
        public ThietLapItemType Type { get; set; }
        public bool IsShowGhiChu => GhiChu != null;
    }
}
