using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы AccreditedCACertificate содержит в себе инфомацию, что является важнейшим компонентом от лица коорого выпускаются все иные сертификаты выпускаемые Центром сертификации.
    /// по умолчанию на данный момент существует 2 записи типа "saved" - черновик и "actual" - актуальный сертификат, однако, возможно расширение данного словаря
    /// </summary>
    public class AccreditedCACertificateDto
    {
        /// <summary>
        /// Only the spelling IsuerName is used here, so any mapping to this property must use that
        /// exact name.
        /// </summary>
        public int Id { get; set; }
        public string IsuerName { get; set; }
        /// <summary>
        /// Уникальный идентификатор (строка в формате HEX)
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// Серийный номер сертификата
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// Цифровой отпечаток сертификата
        /// </summary>
        public string Thumbprint { get; set; }
        /// <summary>
        /// Срок действия сертификата - от
        /// </summary>
        public DateTime NotBefore { get; set; }
        /// <summary>
        /// Срок действия сертификата - до
        /// </summary>
        public DateTime NotAfter { get; set; }
    }
}
