namespace MelsaBex.Types
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Replaces the item with the same id in its place, else appends it, so a site, floor or
        /// zone holds each id once, in the order it was first added.
        /// </summary>
        internal static void AddOrReplace<T>(this List<T> items, T item, Func<T, string> id)
        {
            int index = items.FindIndex(existing => id(existing) == id(item));
            if (index >= 0)
                items[index] = item;
            else
                items.Add(item);
        }
    }
}
