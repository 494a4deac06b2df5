/*
 * Plain data pair of two strings, TieuDe and Key, with no behavior.
 */
using AppSoatVe.BaoCao.ViewModels;
using System.Windows.Input;

namespace AppSoatVe.BaoCao.Models
{
    public class DMBaoCaoItem
    {
        public string TieuDe { get; set; }
        public string Key { get; set; }
    }
}
