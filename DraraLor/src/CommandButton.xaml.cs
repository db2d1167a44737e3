/*
 * Image button that raises ButtonClick when a mouse button is released over its grid. The image is
 * write-only and goes straight to the icon element; the control keeps no pressed or checked state
 * of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace DraraLor
{
    public partial class CommandButton : UserControl
    {
        private ImageSource buttonImage = null;

        public CommandButton()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        public ImageSource ButtonImage
        {
            set
            {
                this.buttonImage = value;
                this.icon.Source = value;
            }
        }

        /// <summary>
        /// Fires on the release of any mouse button without checking for a matching press, so a
        /// press that started elsewhere and ends over the grid still counts as a click.
        /// </summary>
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseButtonClick();
        }

        public event EventHandler ButtonClick;

        /// <summary>
        /// With no subscribers the click is dropped.
        /// </summary>
        private void RaiseButtonClick()
        {
            if (ButtonClick != null)
            {
                ButtonClick(this, EventArgs.Empty);
            }
        }
    }
}
