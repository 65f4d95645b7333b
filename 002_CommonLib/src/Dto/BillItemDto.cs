/*
 * One bill line linked to its bill by BillId, with tariff, amount, optional discount and sums.
 */
using System;

namespace CommonLib.Dto
{
    public class BillItemDto
    {
        public Guid Id { get; set; }
        public int BillId { get; set; }
        public string Name { get; set; }
        public int Amount { get; set; }
        public decimal SumTotal { get; set; }
        public string ShortName { get; set; }
        public decimal Tariff { get; set; }
        /// <summary>
        /// Nullable like DiscountId; SummWithDiscount and SumTotal are stored values and are not
        /// computed from these here.
        /// </summary>
        public decimal? DiscountPercent { get; set; }
        public decimal SummWithDiscount { get; set; }
        public int ServiceId { get; set; }
        public int? DiscountId { get; set; }
    }
}
