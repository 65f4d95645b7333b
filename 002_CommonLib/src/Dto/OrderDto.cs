using CommonLib.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonLib.Dto
{
    public class OrderDto
    {
        //Id записи Order
        public Guid Id { get; set; }
        //Кем создан
        public Guid CreatedBy { get; set; }
        //когда создан
        public DateTime CreatedOn { get; set; }
        //кем изменен
        public Guid UpdatedBy { get; set; }
        //когда изменен
        public DateTime UpdatedOn { get; set; }
        //Статус
        public OrderStatuses StatusId { get; set; } = OrderStatuses.New;
        /// <summary>
        /// Read-only int mirror of StatusId, kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public int StatusIdInt { get { return (int)StatusId; } }
        //данные о клиенте
        public ClientDto Client { get; set; }
        //ссылка на объект счета
        public BillDto Bill { get; set; }
        [JsonIgnore]
        public int? BillId { get { return this.Bill?.Id; } }
        [JsonIgnore]
        public string CreatedByFio { get; set; }

        //состав заказа - продукты и их колличество
        public List<OrderItemDto> OrderItems { get; set; } = new List<OrderItemDto>();

        //общее количество записей
        [JsonIgnore]
        public int Amount => OrderItems.Sum(x => x.Amount);

        //обшее количество использованных токенов
        [JsonIgnore]
        public int UsedCount => OrderItems.Sum(x => x.UsedCount);

        [JsonIgnore]
        public int FreeCount => Amount - UsedCount;

    }
}
