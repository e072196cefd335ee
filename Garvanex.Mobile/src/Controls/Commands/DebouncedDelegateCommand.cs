using System;
using System.Linq.Expressions;
using Prism.Commands;

namespace Garvanex.Mobile.Controls.Commands
{
    /// <summary>
    /// Prism command that ignores Execute calls arriving within Timeout milliseconds of the last
    /// accepted one.
    /// </summary>
    public class DebouncedDelegateCommand :  DelegateCommandBase
    {
        private readonly Action executeMethod;
        private Func<bool> canExecuteMethod;
        /// <summary>
        /// Milliseconds. With 1000, taps at 0 ms and 600 ms run the action once, and a tap at 1000
        /// ms runs it again.
        /// </summary>
        public double Timeout { get; set; } = 1000;
        /// <summary>
        /// Null until the first accepted Execute, so the first tap always passes the timeout check.
        /// </summary>
        private DateTime? lastClicked; 

        public bool IsTimeoutElapsed
        {
            get
            {
                var now = DateTime.Now;
                return !lastClicked.HasValue || (lastClicked.Value + TimeSpan.FromMilliseconds(Timeout) <= now);
            }
        }

        public DebouncedDelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DebouncedDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            // Both delegates are required; either being null throws ArgumentNullException.
            if (executeMethod == null || canExecuteMethod == null)
                throw new ArgumentNullException(nameof(executeMethod), @"Delegate Command Delegates cannot be null");

            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public new void Execute()
        {
            if (!IsTimeoutElapsed)
            {
                return;
            }
            // Stamped before the action runs, so repeat taps are ignored even if the action
            // throws.
            lastClicked = DateTime.Now;
            executeMethod();
        }

        /// <summary>
        /// Observes a property that implements INotifyPropertyChanged, and automatically calls DelegateCommandBase.RaiseCanExecuteChanged on property changed notifications.
        /// </summary>
        /// <typeparam name="T">The type of the property that implements INotifyPropertyChanged.</typeparam>
        /// <param name="propertyExpression">The expression for the property to observe.
        /// Expression format: 'ObservesProperty(() => PropertyName);'.
        /// </param>
        /// <returns>The current instance of DelegateCommand</returns>
        public DebouncedDelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>
        /// Observes a property that is used to determine if this command can execute, and if it implements INotifyPropertyChanged it will automatically call DelegateCommandBase.RaiseCanExecuteChanged on property changed notifications.
        /// </summary>
        /// <param name="canExecuteExpression">The expression for the property to observe to invalidate the command when changed.
        /// Expression format: 'ObservesCanExecute(() => PropertyName);'.
        /// </param>
        /// <returns>The current instance of DelegateCommand</returns>
        public DebouncedDelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            // Replaces any canExecute delegate passed to the constructor.
            canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        public bool CanExecute()
        {
            // Returns false inside the timeout window, whatever canExecuteMethod says.
            return IsTimeoutElapsed && canExecuteMethod();
        }

        protected override void Execute(object parameter)
        {
            Execute();
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }
    }
}
