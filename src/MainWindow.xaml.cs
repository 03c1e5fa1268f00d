/*
 * Hosts the editor window on one PlaceDataModel and keeps the title bar in step with its file name
 * and unsaved flag. The model raises a CurrentFileName change both for a new name and for a flip
 * of Modified, and each one rebuilds the title. Every way of closing passes through
 * Window_Closing, which asks only while changes are unsaved.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MelsaBex
{
    public partial class MainWindow : Window
    {
        private PlaceDataModel _placeDataModel = new PlaceDataModel();

        public MainWindow()
        {
            // DataContext is set before the XAML loads, so its bindings find the model at once.
            DataContext = _placeDataModel;
            InitializeComponent();
            // CurrentFileName starts null, so the title starts as "MelsaBex".
            SetWindowTitle(_placeDataModel.CurrentFileName);

            _placeDataModel.PropertyChanged += PlaceDataModel_PropertyChanged;
        }

        private void PlaceDataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PlaceDataModel.CurrentFileName))
            {
                SetWindowTitle(_placeDataModel.CurrentFileName);
            }
        }

        private void SetWindowTitle(string fileName)
        {
            var modified = _placeDataModel.Modified ? "*" : string.Empty;

            // With a name, an unsaved file shows as "*a.csv". With a null or empty name the title
            // stays "MelsaBex" whatever the flag.
            Title = string.IsNullOrEmpty(fileName) ? "MelsaBex" : $"{modified}{fileName}";
        }

        private bool AttemptCloseApp()
        {
            // Only prompt if data has been modified
            if (!_placeDataModel.Modified)
                return true;

            // Show confirmation dialog
            var result = MessageBox.Show(
                "Are you sure you want to exit?",
                "Exit",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            return result == MessageBoxResult.Yes;
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, where Window_Closing asks, so the menu asks only once.
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window open when the user answers No.
            if (!AttemptCloseApp())
                e.Cancel = true;
        }

    }
}
