/*
 * Callback signature taking one MessageBase; MessageDispatcher binds it to DispatchMessage.
 */
using Messenger;

public delegate void DispatchMessageDelegate(MessageBase message);
