namespace Common.Save.JSON {
	using System;
	using System.Globalization;
	using System.Text.Encodings.Web;
	using System.Text.Json;
	using System.Text.Json.Nodes;

	/// <summary>
	/// A JSON object of named values. Parsing and writing are done by System.Text.Json.
	/// </summary>
	public class JSONObject {

		private static readonly JsonSerializerOptions WRITE_OPTIONS = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private JsonObject values;

		public JSONObject() {
			this.values = new JsonObject();
		}

		/// <summary>
		/// Parses JSON text. Text that is not a JSON object gives an empty object, never null.
		/// </summary>
		public static JSONObject Parse(string s) {
			JSONObject result = new JSONObject();
			try {
				JsonObject parsed = JsonNode.Parse(s) as JsonObject;
				// Reading Count builds every property, so faults such as a repeated key are caught here.
				if (parsed != null && parsed.Count >= 0) {
					result.values = parsed;
				}
			} catch (Exception) {
			}
			return result;
		}

		public bool ContainsKey(string key) {
			return this.values.ContainsKey(key);
		}

		/// <summary>
		/// False when the key is missing or not true.
		/// </summary>
		public bool GetBoolean(string key) {
			JsonNode node = this.values[key];
			return node != null && node.GetValueKind() == JsonValueKind.True;
		}

		/// <summary>
		/// The text of a string value (JSON text of any other value); null when the key is missing.
		/// </summary>
		public string GetString(string key) {
			JsonNode node = this.values[key];
			return node == null ? null : node.ToString();
		}

		/// <summary>
		/// 0 when the key is missing or not a number.
		/// </summary>
		public double GetNumber(string key) {
			JsonNode node = this.values[key];
			return node != null && node.GetValueKind() == JsonValueKind.Number
				? double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture)
				: 0;
		}

		// Adding a key again replaces its value.
		public void Add(string key, int value) { this.values[key] = value; }
		public void Add(string key, uint value) { this.values[key] = value; }
		public void Add(string key, long value) { this.values[key] = value; }
		public void Add(string key, float value) { this.values[key] = value; }
		public void Add(string key, bool value) { this.values[key] = value; }
		public void Add(string key, string value) { this.values[key] = value; }

		/// <summary>
		/// The object as JSON text.
		/// </summary>
		public override string ToString() {
			return this.values.ToJsonString(WRITE_OPTIONS);
		}
	}
}
