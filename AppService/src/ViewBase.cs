/*
 * A WPF UserControl base that adds property-change notification, a navigation flag and an
 * overridable Dispose, which ViewModelBase.OnDeactivate calls.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AppService
{
    public class ViewBase : UserControl, System.IDisposable, INotifyPropertyChanged
    {
        public UIElement Frame { get; set; }

        public ViewBase()
        {
            // Navigation is allowed unless a subclass or caller clears this flag.
            CanNavigate = true;
        }

        public bool CanNavigate { get; set; }

        #region Notification Helpers　

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual void Dispose() { }
        #endregion
    }
}
