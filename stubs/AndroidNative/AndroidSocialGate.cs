// Stand-in for the Android Native plugin's sharing (AndroidSocialGate): each share intent is recorded.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSocialGate
{
	public class Share
	{
		public string caption, message, packageFilter;
		public Texture2D image;
	}

	/// <summary>Every share intent started, in order.</summary>
	public static readonly List<Share> Shares = new List<Share>();

	public static void StartShareIntent(string caption, string message, Texture2D image, string packageFilter = "")
	{
		Shares.Add(new Share { caption = caption, message = message, image = image, packageFilter = packageFilter });
	}
}
