/*
 * Request to bill an order for a service, an amount and an optional model.
 */
using System;

namespace CommonLib.Dto
{
    public class CreateBillDto
    {
        public Guid OrderId { get; set; }
        public int IdService { get; set; }
        public int Amount { get; set; }
        public int? IdModel { get; set; }
    }
}
