/*
 * Tests PlaceDataModel's open, save and assign on small CSV files written into a temporary folder.
 * WriteSample builds the shared fixture, Desk finds a desk in the loaded tree, and Describe
 * flattens a tree so a saved file can be checked by loading it back into a second model. Each test
 * builds its own model, loads the sample, acts, and checks the tree, the serial lookup, the file
 * name and the Modified flag.
 */
using MelsaBex.Types;
using Xunit;

namespace MelsaBex.Tests
{
    /// <summary>
    /// Open, save and assign, through PlaceDataModel as the program uses it, on CSV files the tests
    /// write.
    /// </summary>
    public class PlaceDataModelTests : IDisposable
    {
        /// <summary>
        /// The nine CSVRow property names in order; broken.csv below leaves out SerialNumber.
        /// </summary>
        private const string Header = "LocationId,LocationName,LevelId,LevelName,ZoneId,ZoneName,PlaceId,PlaceName,SerialNumber";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("melsabex-").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        private string WriteCsv(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        // Two sites whose ids and names sort opposite ways, desks out of id order, a second name
        // for floor 1 on a row that sorts later, a desk on two rows and an empty desk.
        private string WriteSample() => WriteCsv("places.csv",
            Header,
            "S2,Alpha,1,Ground,Z1,North,P1,Desk A1,A-SERIAL",
            "S1,Beta,1,Renamed,Z1,East,P2,Desk 2,SER-2",
            "S1,Beta,1,First,Z1,East,P1,Desk 1,SER-1",
            "S1,Beta,1,First,Z1,East,P1,Desk 1,SER-1B",
            "S1,Beta,1,First,Z1,East,P3,Desk 3,");

        /// <summary>
        /// Single() throws unless the site has exactly one floor and one zone, as in the sample;
        /// the ! assumes the desk id exists.
        /// </summary>
        private static TortevoPlace Desk(PlaceDataModel model, string site, string placeId) =>
            model.Locations.Single(l => l.LocationId == site).Levels.Single().Zones.Single().PlaceWithId(placeId)!;

        [Fact]
        public void Open_BuildsTheTreeAndKnowsTheFile()
        {
            var model = new PlaceDataModel();
            // Nothing is loaded yet, so the test expects Save to be disabled.
            Assert.False(model.SaveCommand.CanExecute(null));
            string path = WriteSample();

            model.LoadPlaces(path);

            // Sites come out as Alpha (S2) then Beta (S1), the opposite of their id order.
            Assert.Equal(new[] { "Alpha", "Beta" }, model.Locations.Select(l => l.Name));
            var level = model.Locations[1].Levels.Single();
            // The expected name is "First" from the P1 rows, not "Renamed" from the P2 row that
            // sorts after them.
            Assert.Equal("First", level.Name);
            var zone = level.Zones.Single();
            // The file lists P2 before P1, but desks are expected in id order.
            Assert.Equal(new[] { "P1", "P2", "P3" }, zone.Places.Select(p => p.PlaceId));
            // P1 appears on two rows, so it holds both serials; Order() keeps the check
            // independent of set order.
            Assert.Equal(new[] { "SER-1", "SER-1B" }, zone.Places[0].SerialNumbers.Order());
            Assert.Empty(zone.Places[2].SerialNumbers);
            Assert.Equal("Desk 3", zone.Places[2].DisplayName);
            Assert.Same(zone.Places[0], model.PlaceFor("SER-1B"));
            Assert.Null(model.PlaceFor("NONE"));
            Assert.Equal(path, model.CurrentFileName);
            Assert.True(model.SaveCommand.CanExecute(null));
        }

        [Fact]
        public void Open_FileMissingAColumn_ThrowsAndKeepsTheLoadedTree()
        {
            var model = new PlaceDataModel();
            string path = WriteSample();
            model.LoadPlaces(path);
            string broken = WriteCsv("broken.csv",
                "LocationId,LocationName,LevelId,LevelName,ZoneId,ZoneName,PlaceId,PlaceName",
                "S9,Other,1,Ground,Z1,North,P1,Desk");

            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => model.LoadPlaces(broken));

            // The earlier tree, serial lookup and file name must all survive the failed open.
            Assert.Equal(new[] { "Alpha", "Beta" }, model.Locations.Select(l => l.Name));
            Assert.Equal("P1", model.PlaceFor("SER-1")?.PlaceId);
            Assert.Equal(path, model.CurrentFileName);
        }

        [Fact]
        public void Save_WritesARowPerSerialAndOneForAnEmptyDesk_AndLoadsBackTheSame()
        {
            var model = new PlaceDataModel();
            model.LoadPlaces(WriteSample());
            model.AssignSerials(new[] { "NEW" }, Desk(model, "S2", "P1"));
            string saved = Path.Combine(_folder, "saved.csv");

            model.SavePlaces(saved);

            Assert.False(model.Modified);
            var lines = File.ReadAllLines(saved);
            Assert.Equal(Header, lines[0]);
            // Header plus two rows for S2 P1 (A-SERIAL, NEW), one each for SER-2, SER-1 and
            // SER-1B, and one for empty P3 gives 7.
            Assert.Equal(7, lines.Length);
            Assert.Contains("S1,Beta,1,First,Z1,East,P3,Desk 3,", lines);
            var reloaded = new PlaceDataModel();
            reloaded.LoadPlaces(saved);
            Assert.Equal(Describe(model), Describe(reloaded));
            Assert.Equal("Desk A1", reloaded.PlaceFor("NEW")?.Name);
        }

        /// <summary>
        /// Serials are joined after sorting so two trees compare equal whatever their set order.
        /// </summary>
        private static IEnumerable<string> Describe(PlaceDataModel model) =>
            from location in model.Locations
            from level in location.Levels
            from zone in level.Zones
            from place in zone.Places
            select string.Join("|", location.LocationId, location.Name, level.LevelId, level.Name, zone.ZoneId, zone.Name,
                place.PlaceId, place.Name, string.Join(";", place.SerialNumbers.Order()));

        [Fact]
        public void Assign_MovesTheSerialToTheNewDeskAndSetsModified()
        {
            var model = new PlaceDataModel();
            model.LoadPlaces(WriteSample());
            var oldDesk = Desk(model, "S1", "P2");
            var newDesk = Desk(model, "S1", "P3");

            model.AssignSerials(new[] { "SER-2" }, newDesk);

            Assert.Same(newDesk, model.PlaceFor("SER-2"));
            Assert.True(model.HasSerial(newDesk, "SER-2"));
            // Passing null must give false rather than throw.
            Assert.False(model.HasSerial(oldDesk, null!));
            // A desk that holds a serial is expected to get the "(🔗) " prefix; the old desk, now
            // empty, loses it.
            Assert.Equal("(🔗) Desk 3", newDesk.DisplayName);
            Assert.Equal("Desk 2", oldDesk.DisplayName);
            Assert.True(model.Modified);
        }
    }
}
