/*
 * Holds one tag's ID, fixed at construction, and a name that can be set at any time.
 */
namespace PriraTor.Framework.ModelExtension
{
	public class TagExt
	{
		#region Private Fields

		private long tagID;
		private string tagName;
		#endregion
		public TagExt(long id)
        {
			ID =  id;
        }
		public long ID
		{
			get
			{
				return tagID;
			}
			private set
			{
				tagID = value;
			}
		}
		public string Name
		{
			get
			{
				return tagName;
			}
			set
			{
				tagName = value;
			}
		}
		#region Public Methods

		public override string ToString()
		{
			// Returns null until Name has been set, because the constructor assigns only the ID.
			return Name;
		}

        #endregion
    }
}
