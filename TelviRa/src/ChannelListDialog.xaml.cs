/*
 * Lets the user edit each scanned channel's remote-control number and its shown and keyword flags,
 * one band at a time. Picking a band fetches its channels from the device once and caches the
 * rows, so going back to a band shows the same rows, edits included. OK sends one update for each
 * changed row of every band loaded and then closes with true. The device address comes from the
 * view model on LayoutRoot, which must be set before the dialog is shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelviRa
{
    /// <summary>
    /// The scanned channels of a band, with their remote-control number and their shown and
    /// keyword flags editable.
    /// </summary>
    public partial class ChannelListDialog : Window
    {
        /// <summary>
        /// The rows of each band loaded so far, so that edits survive a change of band.
        /// </summary>
        private readonly Dictionary<int, List<ChannelListItemModel>> bands = new Dictionary<int, List<ChannelListItemModel>>();

        public ChannelListDialog()
        {
            InitializeComponent();
        }

        public ChannelListDialogModel GetViewModel()
        {
            return (ChannelListDialogModel)LayoutRoot.DataContext;
        }

        private LorrazoHttpIF GetDevice()
        {
            ChannelListDialogModel model = GetViewModel();
            return new LorrazoHttpIF { IPAddress = model.IpAddress, PortNo = model.PortNo };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChannelListDialogModel model = GetViewModel();
            // Types must not be empty, or indexing it throws here.
            model.SelectedType = model.Types[0];
        }

        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChannelListDialogModel model = GetViewModel();
            // The selection is null when it is cleared, and nothing is loaded then.
            if (model.SelectedType == null)
            {
                return;
            }

            List<ChannelListItemModel> rows;
            if (!bands.TryGetValue(model.SelectedType.Type, out rows))
            {
                List<ChannelRecord> records = GetDevice().GetChannels(1, model.SelectedType.Type);
                // A null answer becomes an empty list and is cached as well, so that band is not
                // fetched again while the dialog stays open.
                rows = records == null ? new List<ChannelListItemModel>() : records.Select(r => new ChannelListItemModel(r)).ToList();
                bands[model.SelectedType.Type] = rows;
            }
            model.Channels = rows;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            LorrazoHttpIF device = GetDevice();
            foreach (ChannelListItemModel row in bands.Values.SelectMany(rows => rows).Where(row => row.IsChanged))
            {
                // Rows whose values still equal the device's are skipped. For example, a row whose
                // RemokonNo changed from 3 to 5 sends 5 together with View and Keyword as 1 or 0.
                device.UpdateChannel(row.Record.Type, row.Record.ServiceID, row.RemokonNo, row.View ? 1 : 0, row.Keyword ? 1 : 0);
            }
            // Setting DialogResult closes the dialog. It comes after all the updates, so an update
            // that throws leaves the dialog open.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
