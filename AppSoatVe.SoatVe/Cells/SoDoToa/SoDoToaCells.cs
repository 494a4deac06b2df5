using AppSoatVe.SoatVe.ViewModels;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Cells.SoDoToa
{
    /// <summary>
    /// Base of the seat-map cells below: the template selector binds ParentContext, the derived
    /// class lays out its coach type.
    /// </summary>
    public abstract class SoDoToaCell : ViewCell
    {
        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(nameof(ParentContext), typeof(SoDoToaPageViewModel), typeof(SoDoToaCell), null, BindingMode.OneWay);

        public SoDoToaPageViewModel ParentContext
        {
            get { return (SoDoToaPageViewModel)GetValue(ParentContextProperty); }
            set { SetValue(ParentContextProperty, value); }
        }
    }

    /// <summary>80 hard seats: 16 rows of 2 + 3.</summary>
    public class sodotoa_ngoicung : SoDoToaCell { public sodotoa_ngoicung() { View = SoDoToaLayout.Ghe(this, 16, 2, 3); } }

    /// <summary>104 hard seats: 26 rows of 2 + 2.</summary>
    public class sodotoa_ngoicungbr104 : SoDoToaCell { public sodotoa_ngoicungbr104() { View = SoDoToaLayout.Ghe(this, 26, 2, 2); } }

    /// <summary>64 hard seats: 16 rows of 2 + 2.</summary>
    public class sodotoa_ngoicungNCKC : SoDoToaCell { public sodotoa_ngoicungNCKC() { View = SoDoToaLayout.Ghe(this, 16, 2, 2); } }

    /// <summary>64 soft seats: 16 rows of 2 + 2.</summary>
    public class sodotoa_ngoimem : SoDoToaCell { public sodotoa_ngoimem() { View = SoDoToaLayout.Ghe(this, 16, 2, 2); } }

    /// <summary>84 soft seats: 21 rows of 2 + 2.</summary>
    public class sodotoa_ngoimemA2T84L : SoDoToaCell { public sodotoa_ngoimemA2T84L() { View = SoDoToaLayout.Ghe(this, 21, 2, 2); } }

    /// <summary>108 soft seats: 27 rows of 2 + 2.</summary>
    public class sodotoa_ngoimemA2T108 : SoDoToaCell { public sodotoa_ngoimemA2T108() { View = SoDoToaLayout.Ghe(this, 27, 2, 2); } }

    /// <summary>72 soft seats: 18 rows of 2 + 2.</summary>
    public class sodotoa_ngoimemA2TTL : SoDoToaCell { public sodotoa_ngoimemA2TTL() { View = SoDoToaLayout.Ghe(this, 18, 2, 2); } }

    /// <summary>28 berths: seven 4-berth compartments.</summary>
    public class sodotoa_namkhoang4 : SoDoToaCell { public sodotoa_namkhoang4() { View = SoDoToaLayout.Khoang(this, 4, 4, 4, 4, 4, 4, 4); } }

    /// <summary>24 berths: five 4-berth compartments, then two VIP compartments of 2.</summary>
    public class sodotoa_namkhoang4_An24LV2 : SoDoToaCell { public sodotoa_namkhoang4_An24LV2() { View = SoDoToaLayout.Khoang(this, 4, 4, 4, 4, 4, 2, 2); } }

    /// <summary>42 berths: seven 6-berth compartments.</summary>
    public class sodotoa_namkhoang6 : SoDoToaCell { public sodotoa_namkhoang6() { View = SoDoToaLayout.Khoang(this, 6, 6, 6, 6, 6, 6, 6); } }

    /// <summary>
    /// The cell of an item that is no coach or whose coach type has no seat map.
    /// </summary>
    public class EmptyViewCell : ViewCell { public EmptyViewCell() { View = new StackLayout(); } }
}
