/*
 * Keeps a hidden, off-screen copy of the board for share images. Init builds a camera that draws
 * into a render texture, a themed canvas with a score label, and a 10x10 grid of base tiles.
 * AddBlock and Score update that copy, and GetScreenshot renders it and reads the pixels into a
 * new texture. All state is static, so Init must run before the other calls. Init calls Destroy
 * first, so repeated calls don't pile up objects.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using UnityEngine.UI;

public class TenTenScreenshot
{
	private static RenderTexture Render;

	private static GameObject Root;
	private static Camera Cam;
	private static GameObject Canvas;
	private static Text ScoreLabel;
	private static GameObject GridBackground;
	private static GameObject Grid;
	/// <summary>
	/// Placed block objects keyed "xXy", e.g. "3x7", with one entry per cell.
	/// </summary>
	private static Dictionary<string, GameObject> GridDictionary;
	private static Dictionary<string, int> Counters;

	public static void Destroy()
	{
		if (GridDictionary != null)
		{
			foreach (KeyValuePair<string, GameObject> grid in GridDictionary)
			{
				if (grid.Value != null)
				{
					Object.DestroyImmediate(grid.Value);
				}
			}
		}
		GridDictionary = null;

		if (Grid != null)
		{
			Object.DestroyImmediate(Grid);
		}
		Grid = null;

		if (GridBackground != null)
		{
			Object.DestroyImmediate(GridBackground);
		}
		GridBackground = null;

		ScoreLabel = null;

		if (Canvas != null)
		{
			Object.DestroyImmediate(Canvas);
		}
		Canvas = null;

		if (Cam != null)
		{
			Object.DestroyImmediate(Cam.gameObject);
		}
		Cam = null;

		if (Root != null)
		{
			Object.DestroyImmediate(Root);
		}
		Root = null;

		if (Render != null)
		{
			Render.Release();
			Object.Destroy(Render);
		}
		Render = null;
	}

	public static void Init(int width, int height)
	{
		Destroy();

		Render = new RenderTexture(width, height, 24);

		Root = new GameObject("Screenshot Root");
		Root.transform.position = new Vector3(-200, 0, 0);

		var camGo = new GameObject("Screenshot Camera");
		camGo.tag = "Untagged"; // @hack: to fix wrong tag layout prefab error
		Cam = camGo.AddComponent<Camera>();
		Cam.CopyFrom(Camera.main);
		Cam.depth = 100;
		Cam.orthographic = true;
		Cam.backgroundColor = ServiceLocator.GetThemeService().GetBackgroundColor();
		Cam.orthographicSize = 8.5f;
		Cam.targetTexture = Render;
		camGo.transform.SetParent(Root.transform);
		// With orthographic size 8.5 the camera sees 17 units vertically around local (8.3, -6.4);
		// the grid tiles sit at local x 1..10 and y -3..-12.
		camGo.transform.localPosition = new Vector3(8.3f, -6.4f, -10);

		Canvas = (GameObject) GameObject.Instantiate(ServiceLocator.GetThemeService().GetCurrentDictionary().ScreenshotCanvasPrefab);
		Canvas.transform.SetParent(Root.transform);
		Canvas.transform.localPosition = Vector3.zero;
		// Sets the camera between two render-mode changes, ending in ScreenSpaceCamera so the
		// canvas is drawn through the screenshot camera; GetScreenshot repeats the same steps.
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		var labels = Canvas.GetComponentsInChildren<Text>();
		foreach (var label in labels)
		{
			// Keeps the child Text named exactly "ScoreLabel"; with several matches the last one
			// wins.
			switch (label.name)
			{
				case "ScoreLabel":
					ScoreLabel = label;
					break;
			}
		}
		ScoreLabel.text = "0";

		GridBackground = new GameObject("Screenshot_GridBackground");
		GridBackground.transform.SetParent(Root.transform);
		GridBackground.transform.localPosition = new Vector3(1, -3, 0);

		Grid = new GameObject("Screenshot_Grid");
		Grid.transform.SetParent(Root.transform);
		Grid.transform.localPosition = new Vector3(1, -3, -1);

		GridDictionary = new Dictionary<string, GameObject>();

		for (var y = 0; y < 10; y++)
		{
			for (var x = 0; x < 10; x++)
			{
				var gridBg = new GameObject("Screenshot_GridBackground_" + x + "x" + y);
				gridBg.AddComponent<SpriteRenderer>().sprite = ServiceLocator.GetThemeService().GetBaseSprite();
				gridBg.transform.SetParent(GridBackground.transform);
				// Rows go downward: cell (x, y) sits at local (x, -y), so y = 0 is the top row.
				gridBg.transform.localPosition = new Vector2(x, y * (-1));
				gridBg.transform.localScale = new Vector3(0.9f, 0.9f, -1);
			}
		}

		Cam.Render();
	}

	public static void Score(int score)
	{
		if (ScoreLabel != null)
		{
			ScoreLabel.text = score.ToString();
		}
	}

	public static void AddBlock(Assets.Scripts.Game.Component.Blocks.Type type, int[] position)
	{
		var sprite = ServiceLocator.GetThemeService().GetBlockSprite(type);

		// Refilling a cell destroys its old tile first, so only one object per key remains.
		if (GridDictionary.ContainsKey(position[0] + "x" + position[1]))
		{
			Object.DestroyImmediate(GridDictionary[position[0] + "x" + position[1]]);
		}

		var tileGo = new GameObject("Screenshot_Grid_" + position[0] + "x" + position[1]);
		tileGo.AddComponent<SpriteRenderer>().sprite = sprite;
		tileGo.transform.SetParent(Grid.transform);
		tileGo.transform.localPosition = new Vector2(position[0], position[1] * (-1));
		// Block tiles sit under Grid at z -1, one unit nearer the camera at z -10 than the
		// background tiles.
		tileGo.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		GridDictionary[position[0] + "x" + position[1]] = tileGo;
	}

	public static Texture2D GetScreenshot()
	{
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		Cam.Render();
		// The active render texture is swapped in for ReadPixels and then restored; each call
		// returns a new RGB24 texture with no alpha.
		var currentRT = RenderTexture.active;
		RenderTexture.active = Render;
		var texture = new Texture2D(Render.width, Render.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Render.width, Render.height), 0, 0);
		texture.Apply();
		RenderTexture.active = currentRT;
		return texture;
	}
}
