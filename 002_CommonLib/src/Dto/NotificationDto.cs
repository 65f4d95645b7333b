/*
 * Notification to a client, tracked per channel: whether email or SMS is needed, whether and when
 * it was sent, the last error and the attempt count.
 */
using System;

namespace CommonLib.Dto
{
    /// <summary>
    /// DTO для таблицы Notification - отвечает за оповещение пользователей, будет оповещяться по тем каналам коммуникации, что им подходят
    /// </summary>
    public class NotificationDto
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public Guid TargetClientId { get; set; }
        public Guid CreatedBy { get; set; }
        /// <summary>
        /// Each channel has its own need, sent, error, attempt and date members; IsSuccessfull is a
        /// separate flag and is not derived from them.
        /// </summary>
        public bool IsNeedSendByEmail { get; set; }
        public bool IsNeedSendBySMS { get; set; }
        public bool IsSentByEmail { get; set; }
        public bool IsSentBySMS { get; set; }
        public string SendByEmailError { get; set; }
        public string SendBySMSError { get; set; }
        public int SendByEmailNumberAttempts { get; set; }
        public int SendBySMSNumberAttempts { get; set; }
        public bool IsSuccessfull { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? SentByEmailOn { get; set; }
        public DateTime? SentBySMSOn { get; set; }

    }
}
