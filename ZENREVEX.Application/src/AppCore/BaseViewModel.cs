/*
 * Base for view models: raises PropertyChanged for changed properties, offers a design-mode check
 * and holds an OnViewLoaded action that subclasses set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ZENREVEX.Application.AppCore
{
    public abstract class BaseViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Action OnViewLoaded { get; protected set; }

        protected bool InDesignMode()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the value equal to the
        /// field; the caller's member name becomes the property name.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void UpdateAll()
        {
            // An empty name tells WPF bindings that every property changed.
            OnPropertyChanged(string.Empty);
        }
    }
}
