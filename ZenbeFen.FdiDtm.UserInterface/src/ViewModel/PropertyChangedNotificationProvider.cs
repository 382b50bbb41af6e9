namespace ZenbeFen.FdiDtm.UserInterface.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// Raises PropertyChanged on behalf of a view model (the sender) and sets the view model's properties named by
    /// expressions such as <c>() => Title</c>.
    /// </summary>
    public sealed class PropertyChangedNotificationProvider : IDisposable
    {
        private readonly object _Sender;

        public PropertyChangedNotificationProvider(object sender)
        {
            _Sender = sender;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the property to <paramref name="value"/> and raises PropertyChanged for it. Returns false (and raises
        /// nothing) when the property already holds an equal value.
        /// </summary>
        public bool SetProperty<T>(Expression<Func<T>> property, T value)
        {
            var propertyInfo = GetProperty(property);
            var target = GetTarget(property);
            if (Equals(propertyInfo.GetValue(target), value))
            {
                return false;
            }

            propertyInfo.GetSetMethod(true).Invoke(target, new object[] { value });
            OnPropertyChanged(propertyInfo.Name);
            return true;
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(_Sender, new PropertyChangedEventArgs(propertyName));
        }

        public void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(GetProperty(property).Name);
        }

        public void Dispose()
        {
            PropertyChanged = null;
        }

        private static PropertyInfo GetProperty<T>(Expression<Func<T>> property)
        {
            if ((property.Body as MemberExpression)?.Member is PropertyInfo propertyInfo)
            {
                return propertyInfo;
            }

            throw new ArgumentException("The expression must name a property.", nameof(property));
        }

        /// <summary>The object whose property the expression names (the sender for <c>() => Name</c>).</summary>
        private object GetTarget<T>(Expression<Func<T>> property)
        {
            var owner = ((MemberExpression)property.Body).Expression;
            if (owner == null || owner is ConstantExpression constant && ReferenceEquals(constant.Value, _Sender))
            {
                return _Sender;
            }

            return Expression.Lambda(owner).Compile().DynamicInvoke();
        }
    }
}
