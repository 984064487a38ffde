/*
 * Defines the callback signature for passing a terminal result object to subscribers.
 */
namespace PTVerifoneTerminal.PTVerifoneTerminal
{
    public delegate void VimEventHandler(object sender, object result);
}
