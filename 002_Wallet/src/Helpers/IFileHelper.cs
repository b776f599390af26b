/*
 * Declares file and storage operations: path lookups, picture save, delete, exists and size, and
 * text save and load. Data is also stored and removed by key, with a generic read where the caller
 * picks T. The same three SendEvent overloads as IFirebaseAnalytics sit beside an Android font
 * reset and an awaitable alert that returns a bool.
 */
namespace Wallet.Helpers {
	using Wallet.Models;
	using System.Threading.Tasks;
	using System.IO;
	using System.Collections.Generic;

	public interface IFileHelper
	{
		#region File Helper methods   
		string GetLocalFilePath (string filename);
		string GetPersonalFilePath(string fileName);
		string GetPictureFilePath(string filename);
		void DeletePicture(string fileName);
		bool PictureExists(string fileName);
		bool SaveBinaryPicture(string fileName, Stream data);
		long FileSize(string fileName);
		#endregion

		#region Async File Helper methods   
		Task SaveTextAsync (string filename, string text);
		Task<string> LoadTextAsync (string filename);
		bool FileExists(string filename);

		Task SetData(string Key, object Value);

		Task<T> GetData<T>(string Key);

		Task RemoveData(string Key);

		void SendEvent(string eventId);

		void SendEvent(string eventId, string paramName, string value);


		void SendEvent(string eventId, IDictionary<string, string> parameters);

		void ResetFontSystemInAndroid();

		Task<bool> ShowAlert(string title, string message, string ok, string cancel);
		#endregion
	}
}
