/*
 * Observable collection tagged with a read-only Key and filled once from the given items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AppSoatVe.BaoCao.Models
{
    public class Grouping<TK, T> : ObservableCollection<T>
    {
        public TK Key { get; private set; }

        public Grouping(TK key, IEnumerable<T> items)
        {
            Key = key;
            // Adding to the inner Items list skips CollectionChanged notifications while the
            // collection is being built.
            foreach (var item in items)
                this.Items.Add(item);
        }
    }
}
