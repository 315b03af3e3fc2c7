/*
 * Change-notification signature that carries only the sender and no event arguments.
 */
namespace Calvitro
{
    public delegate void ChangedEventHandler(object sender);
}
