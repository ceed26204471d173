using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// The toggle and repeat behaviour shared by ExtendedButton and ExtendedImageButton. A Toggle
    /// button flips IsChecked on each click; a Repeat button runs RepeatFunction every
    /// RepeatInterval milliseconds while it is held.
    /// </summary>
    internal class ExtendedButtonElement
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IExtendedButtonElement.IsChecked), typeof(bool), typeof(IExtendedButtonElement), false, BindingMode.TwoWay);
        public static readonly BindableProperty ButtonTypeProperty = BindableProperty.Create(nameof(IExtendedButtonElement.ButtonType), typeof(ButtonType), typeof(IExtendedButtonElement), ButtonType.Normal, BindingMode.TwoWay);
        public static readonly BindableProperty RepeatIntervalProperty = BindableProperty.Create(nameof(IExtendedButtonElement.RepeatInterval), typeof(int), typeof(IExtendedButtonElement), 250, BindingMode.TwoWay);

        readonly BindableObject _element;
        readonly IExtendedButtonElement _button;
        CancellationTokenSource _repeatCancellation;

        public ExtendedButtonElement(BindableObject element, IExtendedButtonElement button)
        {
            _element = element;
            _button = button;
        }

        /// <summary>
        /// True once a held Repeat button has fired, until the next press; the click that ends
        /// such a hold is then dropped.
        /// </summary>
        public bool IsRepeating { get; private set; }

        public void ElementPressed()
        {
            IsRepeating = false;
            if (_button.ButtonType == ButtonType.Repeat)
                Repeat();
        }

        public void ElementReleased()
        {
            StopRepeat();
        }

        public void ElementCanceled()
        {
            StopRepeat();
            _button.PropagateUpCanceled();
        }

        public void ElementClicked()
        {
            if (_button.ButtonType == ButtonType.Toggle)
            {
                _element.SetValue(IsCheckedProperty, !_button.IsChecked);
                if (_button.IsChecked)
                    _button.PropagateUpChecked();
                else
                    _button.PropagateUpUnchecked();
            }
        }

        async void Repeat()
        {
            StopRepeat();
            var cancellation = _repeatCancellation = new CancellationTokenSource();
            try
            {
                while (true)
                {
                    await Task.Delay(Math.Max(_button.RepeatInterval, 1), cancellation.Token);
                    IsRepeating = true;
                    if (_button.RepeatFunction != null)
                        await _button.RepeatFunction();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        void StopRepeat()
        {
            _repeatCancellation?.Cancel();
            _repeatCancellation = null;
        }
    }
}
