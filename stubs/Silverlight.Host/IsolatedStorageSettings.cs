/*
 * Stand-in for System.IO.IsolatedStorage.IsolatedStorageSettings of Silverlight: a dictionary of
 * application settings kept in the user's isolated storage. ApplicationSettings is read from the
 * store on first use and written back by Save (DataContractSerializer XML).
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
	/// <summary>Settings kept in isolated storage.</summary>
	public sealed class IsolatedStorageSettings
	{
		private const string FileName = "ApplicationSettings.xml";
		private static IsolatedStorageSettings mApplicationSettings;
		private readonly Dictionary<string, object> mSettings;

		private IsolatedStorageSettings(Dictionary<string, object> settings)
		{
			mSettings = settings;
		}

		/// <summary>The settings of this application for the current user.</summary>
		public static IsolatedStorageSettings ApplicationSettings
		{
			get
			{
				if (mApplicationSettings == null)
				{
					mApplicationSettings = new IsolatedStorageSettings(load());
				}
				return mApplicationSettings;
			}
		}

		public object this[string key]
		{
			get { return mSettings[key]; }
			set { mSettings[key] = value; }
		}

		public int Count
		{
			get { return mSettings.Count; }
		}

		public ICollection<string> Keys
		{
			get { return mSettings.Keys; }
		}

		public bool Contains(string key)
		{
			return mSettings.ContainsKey(key);
		}

		public void Add(string key, object value)
		{
			mSettings.Add(key, value);
		}

		public bool Remove(string key)
		{
			return mSettings.Remove(key);
		}

		public void Clear()
		{
			mSettings.Clear();
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			object stored;
			if (mSettings.TryGetValue(key, out stored) && stored is T)
			{
				value = (T)stored;
				return true;
			}
			value = default(T);
			return false;
		}

		/// <summary>Writes the settings to isolated storage.</summary>
		public void Save()
		{
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
			using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Create, store))
			{
				new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, mSettings);
			}
		}

		private static Dictionary<string, object> load()
		{
			try
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
				{
					if (store.FileExists(FileName))
					{
						using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Open, store))
						{
							return (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
						}
					}
				}
			}
			catch (SerializationException)
			{
				// Unreadable settings start afresh, as a cleared store does.
			}
			return new Dictionary<string, object>();
		}
	}
}
