/*
 * Holds a tree of locations, levels, zones and places read from a flat CSV, plus a map from each
 * serial number to the place that holds it. Loading parses the rows, sorts them by ids and
 * rebuilds both the tree and the map. Saving flattens the tree into one row per serial, or one row
 * without a serial for a place that has none. AssignSerials and loading take a serial off its
 * earlier place, so the map and the places agree on one holder. CurrentFileName and Modified reach
 * the window through PropertyChanged, and CurrentFileName also enables Save.
 */
using MelsaBex.Controls;
using MelsaBex.Models;
using MelsaBex.Types;
using CsvHelper;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;

public class PlaceDataModel
{
    #region Public Properties

    private string _currentFileName;

    public string CurrentFileName
    {
        get => _currentFileName;
        set
        {
            // The command is told to re-query CanExecute, so Save turns on once a load or Save As
            // first sets a name.
            if (_currentFileName != value)
            {
                _currentFileName = value;
                OnPropertyChanged(nameof(CurrentFileName));
                ((RelayCommand)SaveCommand)?.RaiseCanExecuteChanged();
            }
        }
    }

    private bool _modified = false; // True if the data has changed since it was last loaded or saved

    public bool Modified
    {
        get => _modified;
        set
        {
            if (_modified != value)
            {
                _modified = value;
                // Raising CurrentFileName here makes MainWindow rebuild the title, which adds or
                // drops the asterisk.
                OnPropertyChanged(nameof(CurrentFileName)); // title bar update
            }
        }
    }

    /// <summary>
    /// Loading empties and refills this same instance rather than replacing it, because the setter
    /// raises no change and bound views would miss a new collection.
    /// </summary>
    public ObservableCollection<TortevoLocation> Locations { get; set; } = new ObservableCollection<TortevoLocation>();

    private TortevoPlace _selectedPlace = null;

    public TortevoPlace SelectedPlace
    {
        get => _selectedPlace;
        set
        {
            // TortevoPlace does not overload the operator, so this compares references: a
            // different object with the same PlaceId still counts as a change.
            if (_selectedPlace != value)
            {
                _selectedPlace = value;
                OnPropertyChanged(nameof(SelectedPlace));
            }
        }
    }

    public virtual PeripheralModel PeripheralModel { get; set; } = new PeripheralModel();

    public ICommand SaveCommand { get; }
    public ICommand SaveAsCommand { get; }
    public ICommand LoadCommand { get; }

    #endregion Public Properties

    #region Constructor

    public PlaceDataModel()
    {
        LoadCommand = new RelayCommand(Load);
        // Save stays disabled until a file name exists, because it has no path of its own to write
        // to.
        SaveCommand = new RelayCommand(SaveCurrentFile, () => CurrentFileName != null);
        SaveAsCommand = new RelayCommand(SaveAs);
    }

    #endregion Constructor

    #region Private Methods

    private void Load()
    {
        var openFileDialog = new OpenFileDialog
        {
            Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*"
        };
        if (openFileDialog.ShowDialog() == true)
        {
            // An exception out of a command would end the program and lose unsaved changes; a
            // failed load has left the tree, the file name and the flag as they were.
            try
            {
                // LoadPlaces sets CurrentFileName itself, so only the flag is reset here.
                LoadPlaces(openFileDialog.FileName);
                Modified = false; // Since we loaded new data, we can reset the modified flag
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Open", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void SaveCurrentFile()
    {
        if (CurrentFileName != null)
        {
            // A failed save keeps the changes in memory and marked unsaved, so they can be saved
            // elsewhere.
            try
            {
                SavePlaces(CurrentFileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    private void SaveAs()
    {
        var saveFileDialog = new SaveFileDialog
        {
            Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*"
        };

        if (saveFileDialog.ShowDialog() == true)
        {
            try
            {
                SavePlaces(saveFileDialog.FileName);
                // The name changes only after the write has succeeded, so a failed Save As keeps
                // the old target.
                CurrentFileName = saveFileDialog.FileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save As", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    #endregion Private Methods

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #region Utility Methods

    public void LoadPlaces(string csvFilePath)
    {
        try
        {
            using var reader = new StreamReader(csvFilePath);
            using var csv = new CsvReader(reader, CultureInfo.InvariantCulture, leaveOpen: false);

            // GetRecords reads lazily. SortCSVData's ToList pulls every row while the reader is
            // still open, and parse errors surface before the tree or map is touched.
            var records = csv.GetRecords<CSVRow>();
            Load(SortCSVData(records));

            CurrentFileName = csvFilePath;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error loading places: {ex.Message}");
            // The exception is rethrown after logging, so Load's caller still shows it to the
            // user.
            throw;
        }
    }

    public void SavePlaces(string csvFilePath)
    {
        var rows = new List<CSVRow>();

        foreach (var location in Locations)
        {
            foreach (var level in location.Levels)
            {
                foreach (var zone in level.Zones)
                {
                    foreach (var place in zone.Places)
                    {
                        // A place without serials still gets one row with a null serial, otherwise
                        // it would vanish on the next load.
                        if (place.SerialNumbers.Count == 0)
                        {
                            rows.Add(new CSVRow
                            {
                                LocationId = location.LocationId,
                                LocationName = location.Name,
                                LevelId = level.LevelId,
                                LevelName = level.Name,
                                ZoneId = zone.ZoneId,
                                ZoneName = zone.Name,
                                PlaceId = place.PlaceId,
                                PlaceName = place.Name,
                                SerialNumber = null
                            });
                        }
                        else
                        {
                            // Each serial becomes its own row that repeats the place columns. For
                            // example, a place with serials A and B writes two rows, which Load
                            // merges back by PlaceId.
                            rows.AddRange(place.SerialNumbers.Select(serial => new CSVRow
                            {
                                LocationId = location.LocationId,
                                LocationName = location.Name,
                                LevelId = level.LevelId,
                                LevelName = level.Name,
                                ZoneId = zone.ZoneId,
                                ZoneName = zone.Name,
                                PlaceId = place.PlaceId,
                                PlaceName = place.Name,
                                SerialNumber = serial
                            }));
                        }
                    }
                }
            }
        }

        using var writer = new StreamWriter(csvFilePath);
        using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture, leaveOpen: false);

        csv.WriteRecords(rows);

        // Saving clears the flag, which also drops the asterisk from the title.
        Modified = false;
    }

    /// <summary>
    /// Maps each serial to its one current place. It is rebuilt on load and updated by
    /// AssignSerials.
    /// </summary>
    private readonly Dictionary<string, TortevoPlace> _serialMap = new();

    public void AssignSerials(IEnumerable<string> serials, TortevoPlace place)
    {
        foreach (var serial in serials)
        {
            // A serial already held elsewhere is removed from that place first. For example, S1 on
            // X assigned to Y ends only on Y, with the map pointing to Y.
            if (_serialMap.TryGetValue(serial, out var old))
            {
                old.RemoveSerial(serial);
            }

            place.AddSerial(serial);
            _serialMap[serial] = place;
        }

        Modified = true;
    }

    /// <summary>
    /// Returns null for a serial that no place holds.
    /// </summary>
    public TortevoPlace? PlaceFor(string serial) =>
        _serialMap.TryGetValue(serial, out var p) ? p : null;

    /// <summary>
    /// A null or empty serial asks whether the place holds any serial at all, and a non-empty one
    /// asks for that serial.
    /// </summary>
    public bool HasSerial(TortevoPlace place, string serial)
    {
        if (!string.IsNullOrEmpty(serial))
            return place.SerialNumbers.Contains(serial);
        return place.SerialNumbers.Count > 0;
    }


    private void Load(IEnumerable<CSVRow> csvData)
    {
        var locationDict = new Dictionary<string, TortevoLocation>();
        // The map is rebuilt from the rows alone, so serials from the previous file do not linger.
        _serialMap.Clear();

        foreach (var row in csvData)
        {
            // Locations are found through the dictionary, while levels, zones and places are
            // looked up inside their parent, so the same id under different parents gives separate
            // nodes.
            if (!locationDict.TryGetValue(row.LocationId, out var location))
            {
                location = new TortevoLocation { LocationId = row.LocationId, Name = row.LocationName };
            }

            var level = location.LevelWithId(row.LevelId);
            if (level == null)
            {
                level = new TortevoLevel { LevelId = row.LevelId, Name = row.LevelName };
            }

            var zone = level.ZoneWithId(row.ZoneId);
            if (zone == null)
            {
                zone = new TortevoZone { ZoneId = row.ZoneId, Name = row.ZoneName };
            }

            var place = zone.PlaceWithId(row.PlaceId);
            if (place != null)
            {   // Place was already created

                // Repeated rows for a place only add their serial. The first row's name is kept.
                if (!string.IsNullOrEmpty(row.SerialNumber))
                {
                    place.AddSerial(row.SerialNumber);
                }
            }
            else
            {   // Create a new place
                place = new TortevoPlace(
                    placeId: row.PlaceId,
                    name: row.PlaceName,
                    serialNumbers: string.IsNullOrEmpty(row.SerialNumber) ? null : new[] { row.SerialNumber }
                );
                zone.AddOrUpdatePlace(place);
            }

            if (!string.IsNullOrEmpty(row.SerialNumber))
            {
                // A serial the file lists under an earlier desk too is taken off that desk, so it
                // stays only on the desk the map names, as AssignSerials keeps it.
                if (_serialMap.TryGetValue(row.SerialNumber, out var earlier) && earlier != place)
                {
                    earlier.RemoveSerial(row.SerialNumber);
                }
                _serialMap[row.SerialNumber] = place;
            }

            level.AddOrUpdateZone(zone);

            location.AddOrUpdateLevel(level);

            locationDict[row.LocationId] = location;
        }


        // Rows were sorted by id, but the shown tree is ordered by location name.
        var sortedLocations = locationDict.Values.OrderBy(l => l.Name).ToList();
        Locations.Clear();

        foreach (var location in sortedLocations)
        {
            Locations.Add(location);
        }
    }

    private static List<CSVRow> SortCSVData(IEnumerable<CSVRow> csvData)
    {
        // The sort uses the default string comparer on each id in turn and materialises the rows
        // into a list.
        return csvData
            .OrderBy(row => row.LocationId)
            .ThenBy(row => row.LevelId)
            .ThenBy(row => row.ZoneId)
            .ThenBy(row => row.PlaceId)
            .ToList();
    }

    #endregion Utility Methods
}
