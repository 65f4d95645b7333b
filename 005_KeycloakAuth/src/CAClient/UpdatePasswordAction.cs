/*
 * Delegate type for an asynchronous callback that takes a new password and returns a bool.
 */
using System.Threading.Tasks;

namespace CAClient
{
    public delegate Task<bool> UpdatePasswordAction(string newPassword);
}
