namespace MelsaBex.Types
{
    /// <summary>
    /// One row of the places CSV. CsvHelper maps the header to these property names, so the file's
    /// header is exactly these nine names in this order. A desk with no serial has an empty
    /// SerialNumber.
    /// </summary>
    public class CSVRow
    {
        public string LocationId { get; set; } = string.Empty;
        public string LocationName { get; set; } = string.Empty;
        public string LevelId { get; set; } = string.Empty;
        public string LevelName { get; set; } = string.Empty;
        public string ZoneId { get; set; } = string.Empty;
        public string ZoneName { get; set; } = string.Empty;
        public string PlaceId { get; set; } = string.Empty;
        public string PlaceName { get; set; } = string.Empty;
        public string? SerialNumber { get; set; }
    }
}
