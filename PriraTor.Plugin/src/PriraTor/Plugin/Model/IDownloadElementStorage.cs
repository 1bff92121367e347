namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Interface to access the status of downloaded elements
	/// </summary>
	public interface IDownloadElementStorage
	{
		/// <summary>
		/// Get the downloaded elements. Please note that this call synchronize with underlying storage. Let the plygin do the count 
		///		method if possible. Count is available through a direct variable read (Please see count)
		/// </summary>
		DownloadElement[] GetElements();

		/// <summary>
		/// Number of elements downloaded. The value is buffered.
		/// </summary>
		int Count { get; }
	}
}
