// Stand-in for the outside TS.UI library: the two WPF helpers that AppService calls.
using System;
using System.Windows;

namespace TS.UI.Presentations
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the action at once on the UI thread, else queues it to the application's dispatcher.
        /// </summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }
    }
}

namespace TS.UI.Controls
{
    public static class OkMessageDialog2
    {
        public static MessageBoxResult FailedShowMessage(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
