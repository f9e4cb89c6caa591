// Stand-in for MVVMLib.Core, the maker's MVVM helper library that can't be had here:
// property change notification, the view model base and a command built from an event handler.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace MVVMLib.Core
{
    /// <summary>
    /// Raises PropertyChanged for the property named by the caller.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ViewModelBase : ObservableObject
    {
    }

    /// <summary>
    /// A command that is always executable and runs its handler with the command as sender.
    /// </summary>
    public class CommandBase : ICommand
    {
        private readonly EventHandler execute;

        public CommandBase(EventHandler Execute)
        {
            execute = Execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(this, EventArgs.Empty);
    }
}
