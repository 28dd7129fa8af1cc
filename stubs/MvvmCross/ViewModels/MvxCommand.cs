// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.MvxCommand, MvxCommand<T>, IMvxCommand): an ICommand that
// runs its action; the app's commands are always executable.
using System;
using System.Globalization;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        /// <summary>A parameter of another type (a string CommandParameter from XAML) is converted to T.</summary>
        public void Execute(object parameter) => _execute(Cast(parameter));

        private static T Cast(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T value)
                return value;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(target.IsEnum ? Enum.Parse(target, parameter.ToString())
                : Convert.ChangeType(parameter, target, CultureInfo.InvariantCulture));
        }
    }
}
