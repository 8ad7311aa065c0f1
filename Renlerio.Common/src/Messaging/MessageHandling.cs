/*
 * Chooses whether a message passes through or is handled once.
 */
namespace Renlerio.Common.Messaging
{
    public enum MessageHandling { PassThrough, HandleOnce }
}
