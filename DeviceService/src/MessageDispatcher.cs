/*
 * Forwards messages to an IMessenger through a delegate that a GCHandle keeps alive from
 * construction until Dispose. Every DispatchMessage call, on any instance, takes one shared static
 * lock, so sends never overlap.
 */
using System;
using  Messenger;

public class MessageDispatcher : IDisposable
{
    private IMessenger m_messenger;
    private DispatchMessageDelegate m_pDispatchMessageDelegate;
    private System.Runtime.InteropServices.GCHandle m_hDispatchMessageDelegateHandle;
    private static Object m_dispatcherLocker = new Object();
    public MessageDispatcher(IMessenger messenger)
    {
        m_messenger = messenger;
        m_pDispatchMessageDelegate = new DispatchMessageDelegate(DispatchMessage);
        // The handle keeps the delegate reachable even when no other managed reference to it
        // remains.
        m_hDispatchMessageDelegateHandle = System.Runtime.InteropServices.GCHandle.Alloc(m_pDispatchMessageDelegate);
    }
    /// <summary>
    /// The delegate bound to DispatchMessage, kept alive for native callers until Dispose.
    /// </summary>
    public DispatchMessageDelegate DispatchMessageDelegate
    {
        get { return m_pDispatchMessageDelegate; }
    }
    public void DispatchMessage(MessageBase message)
    {
        System.Threading.Monitor.Enter(m_dispatcherLocker);
        try
        {
            if (m_messenger != null)
            {
                // Sends under the runtime type rather than MessageBase; a null message throws at
                // GetType, and a null messenger drops the message.
                m_messenger.Send(message, message.GetType());
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(m_dispatcherLocker);
        }
    }
    #region IDisposable 成员
    protected virtual void Dispose(bool disposing)
    {
        // IsAllocated guards Free, so a second Dispose is harmless; the disposing flag is not
        // consulted.
        if (m_hDispatchMessageDelegateHandle.IsAllocated)
        {
            m_hDispatchMessageDelegateHandle.Free();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
