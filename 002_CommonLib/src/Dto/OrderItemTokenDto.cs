using System;
using System.Text.Json.Serialization;

namespace CommonLib.Dto
{
    /// <summary>
    /// This class uses System.Text.Json attributes, so Newtonsoft serialization still writes the
    /// derived properties below.
    /// </summary>
    public class OrderItemTokenDto
    {
        //Уникальный идентификатор Order
        public Guid Id { get; set; }
        //Ссылка на объект в заявлении
        public Guid OrderItemId { get; set; }
        //Кем создан
        public Guid CreatedBy { get; set; }
        //когда создан
        public DateTime CreatedOn { get; set; }
        //кем изменен
        public Guid UpdatedBy { get; set; }
        //когда изменен
        public DateTime UpdatedOn { get; set; }
        //Объект Token из базы
        public TokenDto Token { get; set; }
        [JsonIgnore]
        public string TokenSerialNumber { get { return Token?.SerialNumber; } }
        [JsonIgnore]
        public string TokenModelName { get { return Token?.ModelName; } }
        [JsonIgnore]
        public bool IsActOfAcceptingRegDocExist { get { return Token?.IsActOfAcceptingRegDocExist ?? false; } }
        [JsonIgnore]
        public string IsActOfAcceptingRegDocExistString { get { return IsActOfAcceptingRegDocExist ? "ДА" : "НЕТ"; } }
    }
}
