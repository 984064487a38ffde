/*
 * Defines the callback signature for passing plain-text receipt content to subscribers.
 */
namespace PTVerifoneTerminal.PTVerifoneTerminal
{
    public delegate void PrintRequestEventHandler(object sender, string plainTextPrint);
}
