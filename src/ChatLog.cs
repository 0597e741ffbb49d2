/*
 * Keeps a chat-style text log shown through an NGUI text list, with each entry wrapped in a color
 * tag chosen by TextType. The panel is half transparent outside a game and opaque while one runs,
 * switched by GameManager events. Awake builds the tag strings from chatLogTypes once, and the Log
 * overloads look them up by index. CorruptText fills the log with the hex bytes of the label's
 * current text.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;

[RequireComponent(typeof(UILabel))]
[RequireComponent(typeof(UITextList))]
public class ChatLog : MonoBehaviour
{
    [System.Serializable]
    public class ChatLogType
    {
        public TextType TextType;
        public Color32 Color;
    }

    public UIPanel panel;

    protected UILabel label;
    protected UITextList textList;

    //First Chat Log Type -> "Base" should ALWAYS be the default color
    public ChatLogType[] chatLogTypes;
    /// <summary>
    /// Holds one tag per chatLogTypes entry, indexed by the TextType value, so entries must follow
    /// the enum order Base, Info, Notification, Error.
    /// </summary>
    private string[] hexColors;

    public enum TextType
    {
        Base,
        Info,
        Notification,
        Error
    }

    protected virtual void Awake()
    {
        label = GetComponent<UILabel>();
        textList = GetComponent<UITextList>();

        hexColors = new string[chatLogTypes.Length];
        for (int i = 0; i < hexColors.Length; i++)
        {
            // Builds an RGBA tag, for example Color32(255,0,0,255) gives "[FF0000FF]"; the "[-]"
            // appended in Log ends that color.
            hexColors[i] = '[' + 
                chatLogTypes[i].Color.r.ToString("X2") + 
                chatLogTypes[i].Color.g.ToString("X2") + 
                chatLogTypes[i].Color.b.ToString("X2") + 
                chatLogTypes[i].Color.a.ToString("X2") + ']';
        }
    }

    private void OnEnable()
    {
        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameExit += OnGameExit;
    }

    private void Start()
    {
        panel.alpha = 0.5f;
    }

    private void OnDisable()
    {
        GameManager.OnBeginGame -= OnBeginGame;
        GameManager.OnGameExit -= OnGameExit;
    }

    private void OnBeginGame()
    {
        panel.alpha = 1;
    }

    private void OnGameExit()
    {
        panel.alpha = 0.5f;
    }

    public void Log(string text)
    {
        // Text logged while the component is inactive or disabled is dropped, not queued.
        if (!isActiveAndEnabled)
            return;

        // The single-argument Log always uses the first entry, the Base color.
        text = text.Insert(0, hexColors[0]) + "[-]";

        textList.Add(text);
    }

    public void Log(string text, TextType color)
    {
        if (!isActiveAndEnabled)
            return;

        text = text.Insert(0, hexColors[(int)color]) + "[-]";

        textList.Add(text);
    }

    public void Clear()
    {
        if (!isActiveAndEnabled)
            return;

        textList.Clear();
    }

    IEnumerator CR_Log(string text, TextType color)
    {
        // Waits one frame before adding the colored entry.
        yield return null;
        text = text.Insert(0, hexColors[(int)color]) + "[-]";
        textList.Add(text);
    }

    public void CorruptText()
    {
        // Takes at most 550 characters and encodes them as UTF-16, two bytes each, then formats
        // the bytes as dash-separated hex pairs; 550 characters give 1100 bytes and 3299
        // characters, logged as 52 lines of up to 64 characters.
        var plainTextBytes = Encoding.Unicode.GetBytes(label.text.Substring(0, Mathf.Min(label.text.Length, 550)));
        string hexString = System.BitConverter.ToString(plainTextBytes);

        for (int i = 0; i < hexString.Length; i += 64)
            Log(hexString.Substring(i, Mathf.Min(64, hexString.Length - i)));
    }

    IEnumerator CR_CorruptText(string corruptedText, int maxChunkSize)
    {
        int i = 0;
        // Adds one chunk per frame; the last chunk is shorter when the length is not a multiple of
        // maxChunkSize.
        while (i < corruptedText.Length)
        {
            Log(corruptedText.Substring(i, Math.Min(maxChunkSize, corruptedText.Length - i)));
            yield return null;
            i += maxChunkSize;
        }
    }

    static System.Collections.Generic.IEnumerable<string> Chunk(string s, int maxChunkSize)
    {
        for (var i = 0; i < s.Length; i += maxChunkSize)
            yield return s.Substring(i, Math.Min(maxChunkSize, s.Length - i));
    }

    /// <summary>
    /// Clears the whole list after five seconds.
    /// </summary>
    IEnumerator CR_RemoveCorruption()
    {
        yield return new WaitForSeconds(5);
        textList.Clear();
    }
}
