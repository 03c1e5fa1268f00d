using MelsaBex.Models;
using MelsaBex.Types;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelsaBex.Controls
{
    /// <summary>
    /// Interaction logic for PeripheralsListView.xaml
    /// </summary>
    public partial class PeripheralsListView : UserControl
    {
        /// <summary>
        /// Shares the dependency property of LocationsTreeView, so both controls can bind the same
        /// model.
        /// </summary>
        public static readonly DependencyProperty PlaceDataModelProperty =
            LocationsTreeView.PlaceDataModelProperty.AddOwner(
                typeof(PeripheralsListView),
                new PropertyMetadata(null, OnPlaceDataModelChanged));

        public PeripheralsListView()
        {
            InitializeComponent();
            // Set initial column widths after the control is loaded
            this.Loaded += PeripheralsListView_Loaded;
            // Set column widths when the control's size changes
            PeripheralsList.SizeChanged += PeripheralsList_SizeChanged;
        }
        private void PeripheralsListView_Loaded(object sender, RoutedEventArgs e)
        {
            SetColumnWidths();
        }

        private void PeripheralsList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetColumnWidths();
        }

        // Give each column an equal share of the available width, minus the vertical scroll bar width
        private void SetColumnWidths()
        {
            if (PeripheralsList.View is GridView gridView)
            {
                double availableWidth = PeripheralsList.ActualWidth - SystemParameters.VerticalScrollBarWidth;
                int columnCount = gridView.Columns.Count;
                if (columnCount == 0) return;
                // With the scroll bar width removed first, e.g. 330 wide with a 17 wide bar gives
                // 313 / 3 columns, about 104.3 each.
                double columnWidth = availableWidth / columnCount;
                foreach (var column in gridView.Columns)
                {
                    column.Width = columnWidth;
                }
            }
        }


        public PlaceDataModel? PlaceDataModel
        {
            get { return (PlaceDataModel?)GetValue(PlaceDataModelProperty); }
            set { SetValue(PlaceDataModelProperty, value); }
        }

        /// <summary>
        /// Moves the PropertyChanged handler to the new model so an old model no longer drives this
        /// view.
        /// </summary>
        private static void OnPlaceDataModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PeripheralsListView view)
            {
                // Unsubscribe from old model
                if (e.OldValue is PlaceDataModel oldModel)
                {
                    oldModel.PropertyChanged -= view.PlaceDataModel_PropertyChanged;
                }
                // Subscribe to new model
                if (e.NewValue is PlaceDataModel newModel)
                {
                    newModel.PropertyChanged += view.PlaceDataModel_PropertyChanged;

                    // Set the resource binding for the converter
                    if (view.Resources["SerialToPlaceNameConverter"] is SerialToPlaceNameConverter converter)
                    {
                        // The converter is a static resource that cannot bind, so the model is
                        // pushed into it here; the Place column stays empty until this runs.
                        converter.PlaceDataModel = newModel;
                    }
                    // Initial state update
                    view.UpdateAssignButtonState();
                }
            }
        }

        private void PlaceDataModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PlaceDataModel.SelectedPlace))
            {
                // Dispatched because the model may raise PropertyChanged from a thread other than
                // the UI thread.
                Dispatcher.Invoke(UpdateAssignButtonState);
            }
            else if (e.PropertyName == nameof(PlaceDataModel.CurrentFileName))
            {
                // Also announced after a load, which changes the desks, so the Place column runs
                // the converter again.
                Dispatcher.Invoke(() => CollectionViewSource.GetDefaultView(PeripheralsList.ItemsSource)?.Refresh());
            }
        }

        private void UpdateAssignButtonState()
        {
            // Enabled only when at least one monitor is selected and a place is chosen.
            AssignButton.IsEnabled = PeripheralsList.SelectedItems.Count > 0 && PlaceDataModel?.SelectedPlace != null;
        }

        private void PeripheralsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ListView listView) return;

            // Clear and update the selected peripherals list in the PlaceDataModel
            PlaceDataModel?.PeripheralModel.SelectedPeripherals.Clear();
 
            foreach (var item in listView.SelectedItems)
            {
                if (item is PeripheralInformation peripheralInfo)
                {
                    PlaceDataModel?.PeripheralModel.SelectedPeripherals.Add(peripheralInfo);
                }
            }

            UpdateAssignButtonState();
        }

        // Assign the selected peripherals to the currently selected place.
        private void AssignButton_Click(object sender, RoutedEventArgs e)
        {
            // The place is read once, before assigning, so later changes to the selection use the
            // same place.
            var selectedPlace = PlaceDataModel?.SelectedPlace;
            if (selectedPlace is not null)
            {
                // If one or more peripherals are selected, assign those; otherwise, clear any assignment for this place.
                PlaceDataModel?.AssignSerials(PlaceDataModel?.PeripheralModel?.SelectedPeripherals?.Select(peripheral => peripheral.SerialNumber).ToList() ?? new List<string>(), selectedPlace);
                // Clearing the selection raises SelectionChanged, which empties
                // SelectedPeripherals before the block below reads it.
                PeripheralsList.SelectedItems.Clear();
                // Refresh rebinds the rows so the Place column runs the converter again with the
                // new assignments.
                CollectionViewSource.GetDefaultView(PeripheralsList.ItemsSource)?.Refresh();

                if(PlaceDataModel?.SelectedPlace is not null)
                {
                    // Update the assigned serials display for the newly selected place
                    PlaceDataModel.AssignSerials(PlaceDataModel.PeripheralModel.SelectedPeripherals.Select(peripheral => peripheral.SerialNumber).ToList(), selectedPlace);

                    // Clear selection and refresh the list view
                    PeripheralsList.SelectedItems.Clear();
                    CollectionViewSource.GetDefaultView(PeripheralsList.ItemsSource)?.Refresh();

                    UpdateAssignButtonState();
                }

                UpdateAssignButtonState();
            }
        }    
    }
}
