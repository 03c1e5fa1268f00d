using MelsaBex.Types;
using System.Windows;
using System.Windows.Controls;

namespace MelsaBex.Controls
{
    /// <summary>
    /// Shows the model's sites, floors, zones and desks as a tree, and makes the selected desk the
    /// model's SelectedPlace.
    /// </summary>
    public partial class LocationsTreeView : UserControl
    {
        public static readonly DependencyProperty PlaceDataModelProperty =
            DependencyProperty.Register(
                "PlaceDataModel",
                typeof(PlaceDataModel),
                typeof(LocationsTreeView),
                new PropertyMetadata(null));

        public LocationsTreeView()
        {
            InitializeComponent();
        }

        public PlaceDataModel? PlaceDataModel
        {
            get { return (PlaceDataModel?)GetValue(PlaceDataModelProperty); }
            set { SetValue(PlaceDataModelProperty, value); }
        }

        private void LocationsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only a desk can take serials, so a site, floor or zone clears the selection.
            if (PlaceDataModel != null)
            {
                PlaceDataModel.SelectedPlace = e.NewValue as TortevoPlace;
            }
        }
    }
}
