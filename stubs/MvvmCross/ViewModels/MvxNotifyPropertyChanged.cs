// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.MvxNotifyPropertyChanged): INotifyPropertyChanged with
// the SetProperty / RaisePropertyChanged helpers. Events are raised on the caller's thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> property)
            => SetProperty(ref storage, value, PropertyName(property));

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(PropertyName(property));

        /// <summary>An empty name tells every binding to refresh.</summary>
        public void RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            var body = property?.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("Expected a property expression such as () => Name", nameof(property));
        }
    }
}
