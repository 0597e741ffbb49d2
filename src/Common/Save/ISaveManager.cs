namespace Common.Save {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// How save data is turned into bytes.
	/// </summary>
	public enum SaveEncoding {
		/// <summary>
		/// The save text as UTF-8.
		/// </summary>
		Text
	}

	/// <summary>
	/// Base of a save: writes the text of ToString to every registered location and reads it
	/// back through LoadFromString.
	/// </summary>
	public abstract class ISaveManager {

		/// <summary>
		/// The places a save is written to and read from.
		/// </summary>
		public enum SaveType {
			PlayerPrefs,
			Cloud
		}

		private List<SaveType> saveLocations = new List<SaveType>();

		/// <summary>
		/// The PlayerPrefs key the save is stored under.
		/// </summary>
		public string SaveKey { get; protected set; }
		public string RelativeFilePath { get; protected set; }
		public string SaveFileName { get; protected set; }
		public SaveEncoding Encoding { get; protected set; }

		/// <summary>
		/// Set when a value changes; cleared by Save.
		/// </summary>
		public bool IsDirty { get; protected set; }

		/// <summary>
		/// Registers a location that Load reads and Save writes, in the order added.
		/// </summary>
		protected void AddSaveLocation(SaveType type) {
			if (!this.saveLocations.Contains(type)) {
				this.saveLocations.Add(type);
			}
		}

		/// <summary>
		/// Reads every registered location: PlayerPrefs when the key is stored, and the cloud.
		/// </summary>
		public virtual void Load() {
			foreach (SaveType location in this.saveLocations) {
				if (location == SaveType.PlayerPrefs) {
					if (PlayerPrefs.HasKey(this.SaveKey)) {
						this.LoadFromString(PlayerPrefs.GetString(this.SaveKey));
					}
				} else {
					this.LoadDataFromCloud();
				}
			}
		}

		/// <summary>
		/// Writes the current data to every registered location and clears IsDirty.
		/// </summary>
		public void Save() {
			foreach (SaveType location in this.saveLocations) {
				if (location == SaveType.PlayerPrefs) {
					PlayerPrefs.SetString(this.SaveKey, this.ToString());
					PlayerPrefs.Save();
				} else {
					this.SaveDataToCloud();
				}
			}
			this.IsDirty = false;
		}

		/// <summary>
		/// The save data encoded as Encoding says.
		/// </summary>
		public byte[] ToBytes() {
			return System.Text.Encoding.UTF8.GetBytes(this.ToString());
		}

		/// <summary>
		/// Loads data made by ToBytes.
		/// </summary>
		protected void LoadFromBytes(byte[] bytes) {
			this.LoadFromString(System.Text.Encoding.UTF8.GetString(bytes));
		}

		protected abstract void LoadFromString(string s);

		protected abstract void LoadDataFromCloud();

		protected abstract void SaveDataToCloud();
	}
}
