using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Helpers: a seeded random sequence of its own (both devices build the same maze from the same
/// seed, whatever UnityEngine.Random does), the writable folder, and screenshots.
/// </summary>
public static class utils
{
	static uint randState;

	public static void setRandomSeed(int seed)
	{
		randState = (uint)seed;
	}

	/// <summary>
	/// Next number of the seeded sequence, 0..32767 (a linear congruential generator).
	/// </summary>
	public static int getRandomBySeed()
	{
		randState = randState * 1103515245u + 12345u;
		return (int)((randState >> 16) & 0x7FFF);
	}

	public static string GetWritablePath()
	{
		return Application.persistentDataPath;
	}

	public static void SaveTexture(string path, Texture2D tex)
	{
		File.WriteAllBytes(path, tex.EncodeToPNG());
	}

	/// <summary>
	/// Renders the cameras in order into one render texture and reads the rect back.
	/// </summary>
	public static Texture2D CaptureScreenshot(List<Camera> cams, Rect rect)
	{
		int width = (int)rect.width;
		int height = (int)rect.height;
		RenderTexture rt = new RenderTexture(width, height, 24);
		foreach (Camera cam in cams)
		{
			RenderTexture old = cam.targetTexture;
			cam.targetTexture = rt;
			cam.Render();
			cam.targetTexture = old;
		}
		RenderTexture.active = rt;
		Texture2D shot = new Texture2D(width, height);
		shot.ReadPixels(rect, 0, 0);
		shot.Apply();
		RenderTexture.active = null;
		Object.Destroy(rt);
		return shot;
	}
}
