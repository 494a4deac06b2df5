using System;

namespace AppSoatVe.Common.Models
{
    /// <summary>
    /// A request to check a ticket on board. Two items are equal when every field is equal, so a
    /// request downloaded again unchanged is recognised as already known.
    /// </summary>
    public class TicketCheckItem
    {
        public long TicketId { get; set; }
        public string ToaSo { get; set; }
        public int ChoSo { get; set; }
        /// <summary>
        /// 0 while the request is open.
        /// </summary>
        public int TrangThai { get; set; }
        public DateTime ThoiHanSoat { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as TicketCheckItem;
            return other != null && TicketId == other.TicketId && ToaSo == other.ToaSo && ChoSo == other.ChoSo
                && TrangThai == other.TrangThai && ThoiHanSoat == other.ThoiHanSoat;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(TicketId, ToaSo, ChoSo, TrangThai, ThoiHanSoat);
        }
    }
}
