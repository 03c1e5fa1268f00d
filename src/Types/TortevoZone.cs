namespace MelsaBex.Types
{
    /// <summary>
    /// A zone of a floor and its desks, in the order they were added.
    /// </summary>
    public class TortevoZone
    {
        public string ZoneId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public List<TortevoPlace> Places { get; } = new List<TortevoPlace>();

        /// <summary>
        /// Null when the zone has no desk with this id.
        /// </summary>
        public TortevoPlace? PlaceWithId(string placeId) => Places.Find(p => p.PlaceId == placeId);

        /// <summary>
        /// Replaces the desk with the same id in its place, else appends it.
        /// </summary>
        public void AddOrUpdatePlace(TortevoPlace place) => Places.AddOrReplace(place, p => p.PlaceId);
    }
}
