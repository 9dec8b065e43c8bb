/*
 * Base for view models. OnViewLoad stores the view, OnDeactivate disposes it, and TryClose allows
 * closing by default. Subclasses override these hooks and call OnNotifyPropertyChanged to raise
 * changes.
 */
using System.ComponentModel;

namespace AppService
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewBase _view;

        public virtual void OnActive()
        { }

        public virtual void OnViewLoad(ViewBase view)
        {
            _view = view;
        }

        public virtual void OnDeactivate()
        {
            // Deactivating before any view has been loaded does nothing.
            if (_view != null)
                _view.Dispose();
        }

        public virtual bool TryClose()
        {
            return true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnNotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
