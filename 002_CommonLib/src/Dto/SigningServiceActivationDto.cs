using System;

namespace CommonLib.Dto
{
    public class SigningServiceActivationDto
    {
        //уникальный идентификатор кода активации
        public Guid Code { get; set; }
        //файл pfx с сертификатом клиента
        public byte[] Pfx { get; set; }
        //если файл создался успешно, то когда
        public DateTime? DatePfxCreation { get; set; }
        /// <summary>
        /// Set once the activation code has been consumed; DatePurchase records when.
        /// </summary>
        public bool IsUsed { get; set; }
        //когда был использован код активации
        public DateTime? DatePurchase { get; set; }
    }
}
