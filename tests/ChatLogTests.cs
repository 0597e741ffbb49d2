using System.Linq;
using System.Text;
using Xunit;

/// <summary>ChatLog.Log adds lines in the colour of their type, Clear empties the list, CorruptText logs the text as hex chunks (nothing in the game calls them).</summary>
public class ChatLogTests {
	[Fact]
	public void LogColoursLinesAndClearEmpties() {
		Harness.Start();
		ChatLog log = Harness.Get<ChatLog>("ChatLogText");
		UITextList list = Harness.Get<UITextList>("ChatLogText");
		log.Log("hello");
		log.Log("oops", ChatLog.TextType.Error);
		log.Log("news", ChatLog.TextType.Notification);
		Assert.Equal(new[] { "[EEF7FFFF]hello[-]", "[FA2E4AFF]oops[-]", "[4FF26BFF]news[-]" }, list.lines);
		log.Clear();
		Assert.Empty(list.lines);
	}

	/// <summary>CorruptText logs the label's text as UTF-16 hex in chunks of at most 64 characters, in the base colour.</summary>
	[Fact]
	public void CorruptTextLogsTheTextAsHexChunks() {
		Harness.Start();
		ChatLog log = Harness.Get<ChatLog>("ChatLogText");
		UITextList list = Harness.Get<UITextList>("ChatLogText");
		log.Log("glitch");
		log.CorruptText();
		string hex = System.BitConverter.ToString(Encoding.Unicode.GetBytes("[EEF7FFFF]glitch[-]"));
		string[] chunks = list.lines.Skip(1).ToArray();
		Assert.Equal(2, chunks.Length);
		Assert.Equal(hex, string.Concat(chunks.Select(c => c.Substring(10, c.Length - 13))));
		Assert.All(chunks, c => Assert.StartsWith("[EEF7FFFF]", c));
	}
}
