using System;

namespace CommonLib.Dto
{
    public class OrderItemDto
    {
        //Id записи OrderItem
        public Guid Id { get; set; }

        //Объект DTO - Продукт
        public ProductDto Product { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string ProductName { get { return Product?.Name; } }
        //Количество продукции
        public int Amount { get; set; }
        //Ссылка на модель токена
        public TokenModelDto TokenModel { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string TokenModelName { get { return TokenModel?.Name; } }

        //Количество уже использованных токенов для данной позиции заказа
        public int UsedCount { get; set; }

        //ссылка на документ добавления токена в систему
        public int? RequestId { get; set; }

        public bool IsExpired { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string IsExpiredString { get { return IsExpired ? "ДА" : "НЕТ"; } }
    }
}
