/*
 * Routing effect that resolves at runtime to the platform effect registered under this ID.
 */
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.Effects
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("vn.welsavo.fts.fetms.NoShiftEffect")
        {
        } 
    }

}
