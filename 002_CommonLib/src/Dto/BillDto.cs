/*
 * Bill header with total sum, currency, payment flag and payment date, plus its line items.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Dto
{
    public class BillDto
    {
        public int Id { get; set; }
        public int AccId { get; set; }
        public DateTime DtCreate { get; set; }
        public DateTime DtExpire { get; set; }
        public decimal SumTotalBill { get; set; }
        public int CurrencyId { get; set; }
        public string QrCode { get; set; }
        public int FlowId { get; set; }
        public bool IsPayd { get; set; }
        public DateTime? DtPay { get; set; }
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check; assigning or
        /// deserializing a new list replaces it.
        /// </summary>
        public IList<BillItemDto> BillItems { get; set; } = new List<BillItemDto>();
    }
}
