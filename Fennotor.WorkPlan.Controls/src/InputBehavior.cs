/*
 * Lets a bound input push its value to the binding source when Enter is pressed. Setting the
 * attached property to the dependency property whose binding should update hooks PreviewKeyDown.
 * On Return, the handler reads that property back from the event source and calls UpdateSource on
 * its binding.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Fennotor.WorkPlan.Controls
{
    public static class InputBehavior
    {
        public static readonly DependencyProperty UpdateSourceOnEnterProperty = DependencyProperty.RegisterAttached
        (
            "UpdateSourceOnEnter",
            typeof(DependencyProperty),
            typeof(InputBehavior),
            new PropertyMetadata(null, new PropertyChangedCallback(UpdateSourceOnEnterPropertyChanged))
        );

        public static void SetUpdateSourceOnEnter(UIElement element, DependencyProperty value)
        {
            element.SetValue(UpdateSourceOnEnterProperty, value);
        }

        public static DependencyProperty GetUpdateSourceOnEnter(UIElement element)
        {
            return element.GetValue(UpdateSourceOnEnterProperty) as DependencyProperty;
        }

        /// <summary>
        /// The handler is one static method, so removing it for the old value and adding it for the
        /// new value keeps at most one subscription when the target property is swapped.
        /// </summary>
        private static void UpdateSourceOnEnterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement uiElement = d as UIElement;
            if (uiElement == null)
                return;

            if (e.OldValue != null)
                uiElement.PreviewKeyDown -= PreviewKeyDownHandler;
            if (e.NewValue != null)
                uiElement.PreviewKeyDown += PreviewKeyDownHandler;
        }

        private static void PreviewKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                UIElement uiElement = e.Source as UIElement;
                if (uiElement == null)
                    return;

                DependencyProperty prop = uiElement.GetValue(UpdateSourceOnEnterProperty) as DependencyProperty;
                if (prop == null)
                    return;

                // With no binding on that property there is nothing to push; the key press is
                // never marked handled, so Enter still reaches the control either way.
                BindingExpression binding = BindingOperations.GetBindingExpression(uiElement, prop);
                if (binding == null)
                    return;

                binding.UpdateSource();
            }
        }
    }
}
