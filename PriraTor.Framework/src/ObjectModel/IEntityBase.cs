namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Base interface for all types of context level entities that are stored in a database.
    /// </summary>
    public interface IEntityBase
    {
        /// <summary>
        /// Removes the item from the database.
        /// </summary>
        void Delete();

        /// <summary>
        /// Returns the unique ID of the entity.
        /// </summary>
        long ID { get; }

        /// <summary>
        /// Writes the entity to the database.
        /// </summary>
        void Update();
    }
}
