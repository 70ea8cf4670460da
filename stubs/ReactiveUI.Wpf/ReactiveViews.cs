// Stands in for ReactiveUI.WPF: the view base classes, the routed view host and the XAML namespace
// http://reactiveui.net that VmsInstaller's views use.
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://reactiveui.net", "ReactiveUI")]

namespace ReactiveUI
{
    /// <summary>
    /// A window whose ViewModel is a dependency property, so bindings can observe it.
    /// </summary>
    public class ReactiveWindow<TViewModel> : Window, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(TViewModel), typeof(ReactiveWindow<TViewModel>));

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }

    /// <summary>
    /// A user control whose ViewModel is a dependency property, so bindings can observe it.
    /// </summary>
    public class ReactiveUserControl<TViewModel> : UserControl, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(TViewModel), typeof(ReactiveUserControl<TViewModel>));

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }
    }

    /// <summary>
    /// Shows the view that the view locator gives for the router's current view model, on the
    /// main thread scheduler, each time the router moves.
    /// </summary>
    public class RoutedViewHost : ContentControl
    {
        public static readonly DependencyProperty RouterProperty =
            DependencyProperty.Register(nameof(Router), typeof(RoutingState), typeof(RoutedViewHost),
                new PropertyMetadata(null, (d, e) => ((RoutedViewHost)d).OnRouterChanged((RoutingState)e.NewValue)));

        private IDisposable _subscription;

        public RoutedViewHost()
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }

        public RoutingState Router
        {
            get => (RoutingState)GetValue(RouterProperty);
            set => SetValue(RouterProperty, value);
        }

        private void OnRouterChanged(RoutingState router)
        {
            _subscription?.Dispose();
            _subscription = router?.CurrentViewModel.ObserveOn(RxApp.MainThreadScheduler).Subscribe(Show);
        }

        private void Show(IRoutableViewModel viewModel)
        {
            if (viewModel == null)
            {
                Content = null;
                return;
            }

            var view = ViewLocator.Current.ResolveView(viewModel)
                ?? throw new InvalidOperationException($"No view is registered for {viewModel.GetType().FullName}.");
            view.ViewModel = viewModel;
            Content = view;
        }
    }
}
