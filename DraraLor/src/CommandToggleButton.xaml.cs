/*
 * Image button that shows one of three images depending on two flags: ButtonImage when IsChecked
 * is true, ButtonImage2 when it is false, and ButtonImage3 when it is false and IsOther is set.
 * Clicking only raises ButtonClick and never flips IsChecked; the owner sets IsChecked or IsOther,
 * and the property-changed callback or the IsOther setter swaps the icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace DraraLor
{
    public partial class CommandToggleButton : UserControl
    {
        private ImageSource buttonImage = null;
        private ImageSource buttonImage2 = null;
        private ImageSource buttonImage3 = null;
        /// <summary>
        /// Backing flag for IsOther; the IsChecked callback reads it directly to pick between
        /// ButtonImage2 and ButtonImage3.
        /// </summary>
        private bool isOther = false;

        public CommandToggleButton()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public ImageSource ButtonImage
        {
            set
            {
                this.buttonImage = value;
                // If the control is not checked yet, the image is only stored, and the IsChecked
                // callback shows it once IsChecked becomes true.
                if (IsChecked == true)
                {
                    this.icon.Source = value;
                }
            }
        }

        public ImageSource ButtonImage2
        {
            set
            {
                this.buttonImage2 = value;
                // IsChecked defaults to false, and the callback only fires on a real change, so
                // this setter is what puts the initial icon on screen for an unchecked button.
                if (IsChecked == false)
                {
                    this.icon.Source = value;
                }
            }
        }

        public ImageSource ButtonImage3
        {
            set
            {
                // Not displayed here; it shows once IsOther turns true while unchecked or
                // IsChecked turns false with IsOther set.
                this.buttonImage3 = value;
            }
        }

        /// <summary>
        /// Wraps the dependency property so that bindings and code both go through SetValue and
        /// trigger the icon callback.
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedSourceProperty); }
            set { SetValue(IsCheckedSourceProperty, value); }
        }

        public bool IsOther
        {
            set
            {
                // Switches to buttonImage3 only when IsOther goes from false to true while
                // unchecked; otherwise the icon stays as is until IsChecked changes.
                if (!isOther) 
                {
                    if (value == true && IsChecked == false)
                    {
                        icon.Source = buttonImage3;
                    }
                }
                isOther = value;
            }
            get
            {
                return isOther;
            }
        }


        // IsChecked に Binding する場合のトリガとなるプロパティ
        public static DependencyProperty IsCheckedSourceProperty =
          DependencyProperty.Register("IsChecked", typeof(bool),
            typeof(CommandToggleButton),
            new PropertyMetadata(false,
              new PropertyChangedCallback((DependencyObject o, DependencyPropertyChangedEventArgs e) =>
                {
                    // The property is registered to this type, so the cast holds for every
                    // instance the callback receives.
                    CommandToggleButton d = (CommandToggleButton)o;
                    if ((bool)e.NewValue == true)
                    {
                        d.icon.Source = d.buttonImage;
                    }
                    else
                    {
                        // MainWindow sets IsOther at end of stream, so an unchecked button shows
                        // the third image until IsOther is cleared.
                        if (d.isOther == true)
                        {
                            d.icon.Source = d.buttonImage3;
                        }
                        else
                        {
                            d.icon.Source = d.buttonImage2;
                        }
                    }
                }
            )));

        /// <summary>
        /// As in CommandButton, any mouse-up over the grid counts as a click; the toggle state is
        /// left to the handler.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseButtonClick();
        }

        public event EventHandler ButtonClick;

        private void RaiseButtonClick()
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, EventArgs.Empty);
            }
        }
    }
}
