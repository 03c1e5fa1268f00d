namespace MelsaBex.Types
{
    /// <summary>
    /// A floor of a site and its zones, in the order they were added.
    /// </summary>
    public class TortevoLevel
    {
        public string LevelId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public List<TortevoZone> Zones { get; } = new List<TortevoZone>();

        /// <summary>
        /// Null when the floor has no zone with this id.
        /// </summary>
        public TortevoZone? ZoneWithId(string zoneId) => Zones.Find(z => z.ZoneId == zoneId);

        /// <summary>
        /// Replaces the zone with the same id in its place, else appends it.
        /// </summary>
        public void AddOrUpdateZone(TortevoZone zone) => Zones.AddOrReplace(zone, z => z.ZoneId);
    }
}
