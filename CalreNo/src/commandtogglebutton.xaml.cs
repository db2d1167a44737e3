/*
 * A WPF control that shows one of two images depending on its IsChecked state and raises
 * ButtonClick when the mouse is released over it. The IsChecked change callback swaps the icon
 * between buttonImage when true and buttonImage2 when false. The image setters update the icon at
 * once when their image matches the current state. Clicking does not change IsChecked, so callers
 * must set it themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CalreNo
{
    public partial class CommandToggleButton : UserControl
    {
        /// <summary>
        /// This runs only when the value actually changes, so while IsChecked keeps its default
        /// false the icon comes from the ButtonImage2 setter.
        /// </summary>
        static PropertyChangedCallback Changed = (d, e) =>
        {
            CommandToggleButton c = (CommandToggleButton)d;
            if ((bool)e.NewValue)
            {
                c.icon.Source = c.buttonImage;
            }
            else
            {
                c.icon.Source = c.buttonImage2;
            }
        };

        public static DependencyProperty IsCheckedSourceProperty = DependencyProperty.Register("IsChecked", typeof(Boolean), typeof(CommandToggleButton), new PropertyMetadata(false, Changed));

        public CommandToggleButton()
        {
            InitializeComponent();
        }

        private ImageSource buttonImage;
        public ImageSource ButtonImage
        {
            set
            {
                buttonImage = value;
                // When the control is unchecked, the image is stored and shown later by the change
                // callback.
                if (IsChecked)
                {
                    icon.Source = value;
                }
            }
        }

        private ImageSource buttonImage2;
        public ImageSource ButtonImage2
        {
            set
            {
                buttonImage2 = value;
                if (!IsChecked)
                {
                    icon.Source = value;
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedSourceProperty);
            }
            set
            {
                SetValue(IsCheckedSourceProperty, value);
            }
        }

        void Grid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The state is left unchanged; only the event fires.
            RaiseButtonClick();
        }

        public event EventHandler ButtonClick;

        void RaiseButtonClick()
        {
            // With no subscribers the event is null, so nothing is raised.
            if (ButtonClick != null)
            {
                ButtonClick(this, EventArgs.Empty);
            }
        }
    }
}
