/*
 * Defines nine item kinds with implicit values 0 to 8, so reordering members changes their
 * numbers.
 */
namespace AppSoatVe.SoatVe.Models
{
    public enum ThietLapItemType
    {
        doimatkhau,
        chukynapdulieu,
        chukydulieuguivetrungtam,
        napdanhmucdoituong,
        napdanhmucloaicho,
        tattiengsoatve,
        tatrungsoatve,
        kiemtraphienban,
        mathietbi
    }
}
