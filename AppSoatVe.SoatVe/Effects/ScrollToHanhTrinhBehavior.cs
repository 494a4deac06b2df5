/*
 * Lets a view model scroll a ScrollView without holding any view. It subscribes to
 * ScrollToHanhTrinhEvent while the behavior is attached and unsubscribes on detach. On each event
 * it looks for the matching child of the ScrollView's layout and centres it.
 */
using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.Events;
using Prism.Events;
using System.Linq;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.Effects
{
    /// <summary>
    /// Scrolls the seat map's station strip to the station a ScrollToHanhTrinhEvent names: the
    /// strip's child whose binding context is that station.
    /// </summary>
    public class ScrollToHanhTrinhBehavior : Behavior<ScrollView>
    {
        private ScrollView _scrollView;

        public IEventAggregator EventAggregator { get; set; }

        protected override void OnAttachedTo(ScrollView bindable)
        {
            base.OnAttachedTo(bindable);
            _scrollView = bindable;
            // EventAggregator must be set before attaching; if it is null here, nothing is
            // subscribed and the strip never scrolls.
            EventAggregator?.GetEvent<ScrollToHanhTrinhEvent>().Subscribe(OnScrollToHanhTrinh, ThreadOption.UIThread);
        }

        protected override void OnDetachingFrom(ScrollView bindable)
        {
            EventAggregator?.GetEvent<ScrollToHanhTrinhEvent>().Unsubscribe(OnScrollToHanhTrinh);
            _scrollView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnScrollToHanhTrinh(HanhTrinh hanhTrinh)
        {
            var strip = _scrollView?.Content as Layout<View>;
            // The operands are typed object and HanhTrinh, so == compares references; the
            // published station must be the very instance the child is bound to.
            var target = strip?.Children.FirstOrDefault(x => x.BindingContext == hanhTrinh);
            if (target != null)
            {
                // The scroll is started but not awaited; it animates the child to the centre of
                // the view.
                _scrollView.ScrollToAsync(target, ScrollToPosition.Center, true);
            }
        }
    }
}
