/*
 * Follows messages from LoggerService.WriteLog and MessageDispatcher through Messenger.Default
 * into plain lists. Receivers register for MessageBase with the concrete message type as token.
 * Most tests call Reset first, so registrations left by earlier tests, which share the static
 * messenger, cannot add entries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Messenger;
using Xunit;

public class MessagesTests
{
    private class PingMessage : MessageBase
    {
    }

    private static List<MessageBase> Receive(Type token)
    {
        var received = new List<MessageBase>();
        // Registers for MessageBase because the messenger matches the generic type exactly; the
        // token alone decides which messages arrive.
        Messenger.Messenger.Default.Register<MessageBase>(received, token, received.Add);
        return received;
    }

    [Fact]
    public void WriteLog_sends_the_text_the_caller_and_the_exception_to_LoggerMessage_receivers()
    {
        Messenger.Messenger.Reset();
        var received = Receive(typeof(LoggerMessage));

        AppService.LoggerService.WriteLog("plain");
        AppService.LoggerService.WriteLog("failed", new InvalidOperationException("boom", new TimeoutException("late")));

        // Exactly two entries, so WriteLog sends once per call.
        Assert.Equal(2, received.Count);
        var plain = ((LoggerMessage)received[0]).Message;
        var failed = ((LoggerMessage)received[1]).Message;
        Assert.Contains("[LogMessage]:plain", plain);
        // The caller's method appears with its return type, so the message names the method that
        // called WriteLog.
        Assert.Contains("MethodName:Void " + nameof(WriteLog_sends_the_text_the_caller_and_the_exception_to_LoggerMessage_receivers), plain);
        Assert.DoesNotContain("boom", plain);
        // The inner exception gets its own tagged line, while the outer one appears by type and
        // message.
        Assert.Contains("[ex.InnerException]:System.TimeoutException: late", failed);
        Assert.Contains("System.InvalidOperationException: boom", failed);
    }

    [Fact]
    public void The_dispatcher_delegate_delivers_to_receivers_of_the_concrete_type_only()
    {
        Messenger.Messenger.Reset();
        var pings = Receive(typeof(PingMessage));
        var logs = Receive(typeof(LoggerMessage));
        var message = new PingMessage();

        using (var dispatcher = new MessageDispatcher(Messenger.Messenger.Default))
        {
            dispatcher.DispatchMessageDelegate(message);
        }

        // The same instance reaches only the PingMessage receiver, so the dispatcher addresses
        // each message by its runtime type.
        Assert.Same(message, Assert.Single(pings));
        Assert.Empty(logs);
    }

    [Fact]
    public void A_receiver_that_throws_does_not_hold_up_later_dispatches()
    {
        Messenger.Messenger.Reset();
        Messenger.Messenger.Default.Register<MessageBase>(this, typeof(PingMessage), m => { throw new InvalidOperationException("receiver failed"); });
        var logs = Receive(typeof(LoggerMessage));

        using (var dispatcher = new MessageDispatcher(Messenger.Messenger.Default))
        {
            // The receiver's exception reaches the caller. The next dispatch, run on another
            // thread, must finish within five seconds, so the failure must not leave the
            // dispatcher blocked.
            Assert.Throws<InvalidOperationException>(() => dispatcher.DispatchMessage(new PingMessage()));
            Assert.True(Task.Run(() => dispatcher.DispatchMessage(new LoggerMessage("later"))).Wait(5000));
        }

        Assert.Single(logs);
    }

    [Fact]
    public void After_AppService_Dispose_nothing_is_delivered()
    {
        var received = Receive(typeof(LoggerMessage));

        // This test does not call Reset. Disposing a fresh AppService stops WriteLog from reaching
        // a receiver that was registered before the service was made.
        new AppService.AppService().Dispose();
        AppService.LoggerService.WriteLog("dropped");

        Assert.Empty(received);
    }
}
