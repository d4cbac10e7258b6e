// Stand-in for the Heads.WPF.Commons command library, which no registry serves: a command whose work is a task.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Heads.WPF.Commons
{
    public abstract class CommandTask : IBaseCommand, INotifyPropertyChanged
    {
        private readonly TaskScheduler m_uiScheduler;
        private readonly Func<object, bool> m_canExecute;
        private readonly Action<Exception> m_failed;

        protected CommandTask(CommandGroup group, TaskScheduler uiScheduler, Func<object, bool> canExecute, Action<Exception> failed)
        {
            m_uiScheduler = uiScheduler;
            m_canExecute = canExecute;
            m_failed = failed;
        }

        public virtual string Header
        {
            get { return null; }
        }

        public virtual Visibility Visibility
        {
            get { return Visibility.Visible; }
        }

        public virtual HotkeyHelper HotkeyInfo
        {
            get { return null; }
        }

        // Raised when a property such as Visibility changes, so that a button bound to it follows.
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            var task = DoExecute(parameter);
            if (m_failed != null)
                task.ContinueWith(t => m_failed(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        protected abstract Task DoExecute(object parameter);

        protected Task UITask(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, m_uiScheduler);
        }
    }
}
