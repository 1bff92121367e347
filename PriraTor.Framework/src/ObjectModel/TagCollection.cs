/*
 * Manages a trade's tags. Enumeration queries the tags by the trade's ID on every pass. Adding
 * gets the tag by name through Tag.Ensure and links it to the trade; removing looks the tag up
 * among the trade's tags and unlinks it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.ObjectModel
{
	/// <summary>
	/// Represents a collection of tags for a trade
	/// </summary>
	public class TagCollection : IEnumerable<Tag>
	{
		private readonly Trade _Trade;

        public TagCollection(Trade owner)
		{
			_Trade = owner;
		}

        public IEnumerator<Tag> GetEnumerator()
        {
            // Works because the non-generic enumerator comes from a List of Tag.
            return (IEnumerator<Tag>)((System.Collections.IEnumerable)this).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Tag.GetByTradeID(_Trade.ID).ToList().GetEnumerator();
        }

        /// <summary>
        /// Adds several tags at once
        /// </summary>
        /// <param name="names">Tag names to add</param>
        public void AddRange(IEnumerable<string> names)
		{
			foreach (string name in names)
			{
				// Null or empty names are skipped instead of becoming tags.
				if (string.IsNullOrEmpty(name))
					continue;

				this.Add(name);
			}
		}

		/// <summary>
		/// Adds a new tag for the trade
		/// </summary>
		/// <param name="name">Name of the tag</param>
		public Tag Add(string name)
		{
			Tag tag = Tag.Ensure(name);
			Tag.AddTrade(_Trade, tag);
			return tag;
		}

		/// <summary>
		/// Removes the tag from the collection
		/// </summary>
		/// <param name="name">Name of the tag to remove</param>
		public void Remove(string name)
		{
			// Finds the tag by name among this trade's tags, then unlinks it from this trade.
			Tag tag = this.FirstOrDefault(t => string.Equals(t.Name, name, System.StringComparison.OrdinalIgnoreCase));
			if (tag == null)
				return;
			Tag.RemoveTrade(_Trade, tag);
		}

		/// <summary>
		/// Removes all tags from the collection
		/// </summary>
		public void Clear()
		{
			Tag tag;
			// Loops over the trade's Tags property and removes each tag by its name.
			foreach(Tag t in _Trade.Tags)
			{
				tag = t;
				this.Remove(tag.Name);
			}
		}
	}
}
