/*
 * Declares opening, creating, closing, backing up and copying a database file, and reports whether
 * one is open and its names.
 */
namespace PriraTor.ServiceModel
{
	public interface IDatabaseService
	{
        bool IsDatabaseOpen { get; }

        string DatabaseName { get; }

		string FileName { get; }

		void BackupTo(string to);

		void CloseDatabase();

		void CopyTo(string from, string to);

		bool CreateNewAndOpenDatabase(string fileName);

		bool LoadDatabase(string fileName);

		bool LoadDatabase(string fileName, bool rebuild);
	}
}
