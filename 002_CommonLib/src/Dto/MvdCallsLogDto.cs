using System;

namespace CommonLib.Dto
{
    public class MvdCallsLogDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// жата и время вызова
        /// </summary>
        public DateTime DateCall { get; set; }
        /// <summary>
        /// фио проверяемого
        /// </summary>
        public string Fam { get; set; }
        /// <summary>
        /// номер паспорта проверяемого
        /// </summary>
        public string Pasp { get; set; }
        /// <summary>
        /// Фото высылаемое для проверки
        /// </summary>
        public byte[] SendingFoto { get; set; }
        /// <summary>
        /// ответ МВД на наш запрос
        /// </summary>
        public string Response { get; set; }
        /// <summary>
        /// статус вызова
        /// </summary>
        public int HttpStatusCode { get; set; }
        /// <summary>
        /// ответ МВД на нашу выгрузку
        /// </summary>
        public string MvdSubjectId { get; set; }
        /// <summary>
        /// выгружаемое фото
        /// </summary>
        public byte[] UploadImg { get; set; }
        /// <summary>
        /// выгружаемое фотоскан паспорта клиента
        /// </summary>
        public byte[] UploadPdf { get; set; }
        /// <summary>
        /// url адрес запрашиваемого дескриптора или поиска
        /// </summary>
        public string Url { get; set; }
    }
}
