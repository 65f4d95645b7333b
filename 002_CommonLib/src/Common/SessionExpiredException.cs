/*
 * Exception whose constructor always sets its message to MESSAGE_DEFAULT, the text asking the user
 * to sign in again.
 */
using System;

namespace CommonLib.Common
{
    public class SessionExpiredException : Exception
    {
        public const string MESSAGE_DEFAULT =
            "Ваша сессия истекла, пожалуйста выполните повторный вход в программу!";
        
        public SessionExpiredException() : base(MESSAGE_DEFAULT)
        {
            
        }
    }
}
