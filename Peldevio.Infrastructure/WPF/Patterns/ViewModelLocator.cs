/*
 * Provides the attached ViewModel property that a view sets to a contract name. Each change of the
 * value asks ViewModelRepository to resolve a view model for that name and attach it to the
 * element. In the designer, the property does nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Peldevio.Infrastructure.WPF.Utility;

namespace Peldevio.Infrastructure.WPF.Patterns
{
    /// <summary>
    /// Acts as a view model locator for a given <see cref="DependencyObject"/>.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The default is an empty string, so the callback runs only when a value is actually
        /// assigned, and again on every later change.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(string), typeof(ViewModelLocator),
                                                new PropertyMetadata(string.Empty, OnViewModelChanged));

        public static string GetViewModel(DependencyObject obj)
        {
            return (string) obj.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject obj, string value)
        {
            obj.SetValue(ViewModelProperty, value);
        }

        private static void OnViewModelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var contractName = (string) args.NewValue;
            // Hosts that are not a FrameworkElement arrive here as null and are passed on
            // unchanged.
            var element = obj as FrameworkElement;
            AttachViewModel(element, contractName);
        }

        private static void AttachViewModel(FrameworkElement element, string contractName)
        {
            // Returning early here means that no repository, container or catalog is ever built
            // for this property at design time.
            if (Designer.IsAttached)
            {
                return;
            }

            try
            {
                ViewModelRepository.Instance.AttachViewModelToView(contractName, element);
            }
            catch (Exception exception)
            {
                // Any failure from lookup or injection is rethrown as an
                // InvalidOperationException, with the original error as its inner exception.
                throw new InvalidOperationException("An error occurred whilst composing a view model.", exception);
            }
        }
    }
}
