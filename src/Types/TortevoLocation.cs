namespace MelsaBex.Types
{
    /// <summary>
    /// A site and its floors, in the order they were added.
    /// </summary>
    public class TortevoLocation
    {
        public string LocationId { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public List<TortevoLevel> Levels { get; } = new List<TortevoLevel>();

        /// <summary>
        /// Null when the site has no floor with this id.
        /// </summary>
        public TortevoLevel? LevelWithId(string levelId) => Levels.Find(l => l.LevelId == levelId);

        /// <summary>
        /// Replaces the floor with the same id in its place, else appends it.
        /// </summary>
        public void AddOrUpdateLevel(TortevoLevel level) => Levels.AddOrReplace(level, l => l.LevelId);
    }
}
