/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF ICommand.
 * CanExecuteChanged is not raised by this class. Its handlers are forwarded to
 * CommandManager.RequerySuggested, so WPF re-queries CanExecute whenever it re-evaluates commands,
 * for example after input or focus changes or a call to CommandManager.InvalidateRequerySuggested.
 */
using System;
using System.Windows.Input;

namespace Peldevio.Infrastructure.WPF.Utility
{
    /// <summary>
    /// Represents a basic style <see cref="ICommand"/> that encapsulates an execution delegate.
    /// </summary>
    public class AnonymousCommand : ICommand
    {
        /// <summary>
        /// Neither delegate is checked for null in the constructors. A null surfaces as a
        /// NullReferenceException only when the command is executed or queried.
        /// </summary>
        private readonly Action<object> _executeDelegate;
        /// <summary>
        /// The one-argument constructor supplies a predicate that always returns true, so such a
        /// command is always enabled.
        /// </summary>
        private readonly Func<object, bool> _canExecuteDelegate;

        /// <summary>
        /// Creates an instance of <see cref="AnonymousCommand"/> using the supplied parameters.
        /// </summary>
        /// <param name="executeDelegate">The execution delegate.</param>
        public AnonymousCommand(Action<object> executeDelegate)
            : this(executeDelegate, _ => true)
        {}

        /// <summary>
        /// Creates an instance of <see cref="AnonymousCommand"/> using the supplied parameters.
        /// </summary>
        /// <param name="executeDelegate">The execution delegate.</param>
        /// <param name="canExecuteDelegate">The can execute delegate.</param>
        public AnonymousCommand(Action<object> executeDelegate, Func<object, bool> canExecuteDelegate)
        {
            _executeDelegate = executeDelegate;
            _canExecuteDelegate = canExecuteDelegate;
        }

        #region Implementation of ICommand

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Because handlers are stored on CommandManager rather than on this instance, changing
            // state in the delegates does not refresh bound controls by itself; WPF picks up the
            // change on its next requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Determines whether this <see cref="AnonymousCommand"/> can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.  
        /// If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>True if the command can execute.  false otherwise.</returns>
        public bool CanExecute(object parameter)
        {
            // The parameter is passed through as is; from XAML it is usually the CommandParameter
            // and may be null.
            return _canExecuteDelegate(parameter);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked. 
        /// </summary>
        /// <param name="parameter">Data used by the command. 
        /// If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter)
        {
            // Execute does not check CanExecute first; callers such as WPF controls do that check
            // themselves.
            _executeDelegate(parameter);
        }

        #endregion
    }
}
