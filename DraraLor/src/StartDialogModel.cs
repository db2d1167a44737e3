/*
 * View model for the resume dialog that raises PropertyChanged from each setter, even when the
 * value is unchanged, so bound controls refresh. MainWindow sets Title to the record's title
 * before the dialog is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace DraraLor
{
    public class StartDialogModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        public StartDialogModel()
        {
        }

        /// <summary>
        /// Starts as an empty string, so a binding shows nothing until MainWindow sets the title.
        /// </summary>
        private string title = "";
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// StartMode raises a change notice like Title does, and nothing shown in these files reads
        /// it.
        /// </summary>
        private int startMode;
        public int StartMode
        {
            get { return startMode; }
            set
            {
                startMode = value;
                NotifyPropertyChanged("StartMode");
            }
        }

    }
}
