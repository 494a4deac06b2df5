/*
 * Generic Prism event, where each closed type T is a separate event in the aggregator.
 */
using Prism.Events;

namespace AppSoatVe.BaoCao.Events
{
    public class ScrollToCheckinEvent<T> : PubSubEvent<T>
    {
    }
}
