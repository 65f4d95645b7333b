/*
 * Empty internal class declaring no members.
 */
namespace CommonLib.Dto
{
    internal class public_class_OrderItemTokenDto
    {
    }
}
