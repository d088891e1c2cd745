/*
 * Builds and drives an offscreen copy of the game board that replay frames are rendered from. Init
 * parents everything to one root: a disabled camera drawing into a RenderTexture, a themed score
 * canvas, a 10 by 10 background grid, an empty block layer and a three-slot piece tray. All of it
 * lives in static fields and Init tears down any previous copy first, so only one scene exists at
 * a time. The replay driver mirrors recorded actions through the update methods, reads images with
 * GetScreenshot and finally calls Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Pieces;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Type = Assets.Scripts.Game.Component.Blocks.Type;


public class TenTenReplayScene {

	private static RenderTexture Render;
	private static GameObject Root;
	private static Camera Cam;
	private static GameObject Canvas;
	private static Text ScoreLabel;
	private static Text MaxScoreLabel;
	private static Image CupIcon;
	private static GameObject GridBackground;
	private static GameObject Grid;
	/// <summary>
	/// Placed blocks keyed "XxY" by grid cell, e.g. column 3, row 7 is "3x7"; each key holds at
	/// most one object.
	/// </summary>
	private static Dictionary<string, GameObject> GridDictionary;
	/// <summary>
	/// Blocks created by the most recent AddBlocks call, kept for FixSizeLastBlocks.
	/// </summary>
	private static GameObject[] LastBlocks;
	private static GameObject[] PieceTray;

	/// <summary>
	/// Root-local anchor for each of the three tray slots, picked by slot index.
	/// </summary>
	private static Vector3[] PieceTrayPositions = {
		new Vector3(-0.15f, -10.40f, 1), // 1st option
		new Vector3(3.33f, -10.40f, 1), // 2nd position
		new Vector3(6.80f, -10.40f, 1) // 3rd position
	};

	/// <summary>
	/// Every field is null-checked before use and nulled after, so this can run when nothing was
	/// built and Init can rebuild afterwards. Game objects go through DestroyImmediate so they are
	/// gone before replacements are created, and the RenderTexture is released before being
	/// destroyed.
	/// </summary>
	public static IEnumerator Destroy() {
		LastBlocks = null;

		if(PieceTray != null) {
			foreach(GameObject piece in PieceTray) {
				if(piece != null) UnityEngine.Object.DestroyImmediate(piece);
			}
		}
		PieceTray = null;

		if(GridDictionary != null) {
			foreach(KeyValuePair<string, GameObject> pair in GridDictionary) {
				if(pair.Value != null) UnityEngine.Object.DestroyImmediate(pair.Value);
			}
		}
		GridDictionary = null;

		if(Grid != null) UnityEngine.Object.DestroyImmediate(Grid);
		Grid = null;

		if(GridBackground != null) UnityEngine.Object.DestroyImmediate(GridBackground);
		GridBackground = null;

		ScoreLabel = null;
		MaxScoreLabel = null;
		CupIcon = null;

		if(Canvas != null) UnityEngine.Object.DestroyImmediate(Canvas);
		Canvas = null;

		if(Cam != null) UnityEngine.Object.DestroyImmediate(Cam.gameObject);
		Cam = null;

		if(Root != null) UnityEngine.Object.DestroyImmediate(Root);
		Root = null;

		if(Render != null){
			Render.Release();
			UnityEngine.Object.Destroy(Render);
		}
		Render = null;

		yield return null;
	}

	public static IEnumerator Init(int width, int height) {
		yield return Destroy(); // Destroying previous instance if exists

		Render = new RenderTexture(width, height, 24);

		Root = new GameObject("Replay Root");
		// The root is moved 100 units along X; every other replay object is parented to it and
		// positioned relative to it.
		Root.transform.position = new Vector3(-100, 0, 0);
		GameObject _camera = new GameObject("Replay Camera");
		_camera.tag = "Untagged"; // Mark this camera as non-main.
		Cam = _camera.AddComponent<Camera>();
		// Starts from the main camera's settings, then turns orthographic and disabled, so it
		// draws only when GetScreenshot calls Render and its output goes into Render rather than
		// the screen.
		Cam.CopyFrom(Camera.main);
		Cam.depth = 100f;
		Cam.enabled = false;
		Cam.orthographic = true;
		Cam.backgroundColor = ServiceLocator.GetThemeService().GetBackgroundColor();
		Cam.orthographicSize = 7.5f;
		Cam.targetTexture = Render;
		_camera.transform.SetParent(Root.transform);
		_camera.transform.localPosition = new Vector3(8.3f, -6.40f, -10);

		Canvas = UnityEngine.Object.Instantiate(ServiceLocator.GetThemeService().GetCurrentDictionary().GIFCanvasPrefab) as GameObject; // Score board canvas instance
		Canvas.transform.SetParent(Root.transform);
		Canvas.transform.localPosition = Vector3.zero;
		// The canvas ends in ScreenSpaceCamera mode with Cam as its camera, so the score labels
		// are drawn into Cam's renders.
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

		// Labels and the cup icon are found by child name; the prefab must contain "ScoreLabel",
		// "MaxScoreLabel" and "CupIcon", or the assignments below throw on a null reference.
		Text[] texts = Canvas.GetComponentsInChildren<Text>();
		foreach(Text text in texts) {
			switch(text.name){
				case "ScoreLabel": ScoreLabel = text; break;
				case "MaxScoreLabel": MaxScoreLabel = text; break;
			}
		}
		ScoreLabel.text = "0";
		MaxScoreLabel.text = "0";

		Image[] images = Canvas.GetComponentsInChildren<Image>();
		foreach(Image image in images) {
			switch(image.name){
				case "CupIcon": CupIcon = image; break;
			}
		}

		CupIcon.color = ServiceLocator.GetThemeService().GetCurrentDictionary().MainMenuScoreCupIcon;
		ScoreLabel.color = ServiceLocator.GetThemeService().GetCurrentDictionary().InGameCurrentScoreTextColor;
		MaxScoreLabel.color = ServiceLocator.GetThemeService().GetCurrentDictionary().InGameTopScoreTextColor;

		GridBackground = new GameObject("Replay_GridBackground");
		GridBackground.transform.SetParent(Root.transform);
		GridBackground.transform.localPosition = new Vector3(0.35f, -1.2f, 0f);
		GridBackground.transform.localScale = new Vector3(.95f, .95f, 1f);

		Grid = new GameObject("Replay_Grid");
		Grid.transform.SetParent(Root.transform);
		// Same position and scale as the background but at z -1, putting placed blocks on a
		// separate depth layer from the background cells.
		Grid.transform.localPosition = new Vector3(0.35f, -1.2f, -1);
		Grid.transform.localScale = new Vector3(.95f, .95f, 1f);

		GridDictionary = new Dictionary<string, GameObject>();

		// Cells use x = column and y = -row, so row 0 is at the top and rows run downward; placed
		// blocks and tray pieces use the same mapping.
		for (int row = 0; row < 10; ++row) {
			for (int cell = 0; cell < 10; ++cell) {
				GameObject piece = new GameObject("Replay_GridBackground_" + cell + "x" + row);
				piece.AddComponent<SpriteRenderer>().sprite = ServiceLocator.GetThemeService().GetBaseSprite();
				piece.transform.SetParent(GridBackground.transform);
				piece.transform.localPosition = new Vector2(cell, row * -1);
				piece.transform.localScale = new Vector3(.9f, .9f, -1);
			}
		}

		PieceTray = new GameObject[3];

		yield return null;
	}

	/// <summary>
	/// Does nothing when the label is unset, that is before Init or after Destroy; MaxScore behaves
	/// the same.
	/// </summary>
	public static IEnumerator Score(int score) {
		if(ScoreLabel != null) {
			ScoreLabel.text = score.ToString();
		}
		yield return null;
	}

	public static IEnumerator MaxScore(int score) {
		if(MaxScoreLabel != null) {
			MaxScoreLabel.text = score.ToString();
		}
		yield return null;
	}

	/// <summary>
	/// Positions are [x, y] grid cells. A block landing on an occupied cell destroys the previous
	/// object there first, and new blocks start at scale 0.8 until FixSizeLastBlocks enlarges them.
	/// </summary>
	public static IEnumerator AddBlocks(Type type, int[][] positions) {
		List<GameObject> blocks = new List<GameObject>();
		Sprite sprite = ServiceLocator.GetThemeService().GetBlockSprite(type);
		foreach(int[] position in positions) {
			if(GridDictionary.ContainsKey(position[0] + "x" + position[1])) { // New item - delete previous if already exists on the same position
				UnityEngine.Object.DestroyImmediate(GridDictionary[position[0] + "x" + position[1]]);
			}
			GameObject piece = new GameObject("Replay_Grid_" + position[0] + "x" + position[1]);
			piece.AddComponent<SpriteRenderer>().sprite = sprite;
			piece.transform.SetParent(Grid.transform);
			piece.transform.localPosition = new Vector2(position[0], position[1] * -1);
			piece.transform.localScale = new Vector3(.8f, .8f, 1);
			GridDictionary[position[0] + "x" + position[1]] = piece;
			blocks.Add(piece);
		}
		LastBlocks = blocks.ToArray(); // Save what was last added to fix size. (Logic - last added are made bigger to not allow user see additional borders)
		yield return null;
	}

	public static IEnumerator FixSizeLastBlocks() { // Hides additional border (of last added blocks) by resizing last added blocks (blocks can overlays it)
		if(LastBlocks == null) yield break;
		foreach(GameObject block in LastBlocks) {
			block.transform.localScale = new Vector3(.9f, .9f, 1);
		}
		yield return null;
	}

	/// <summary>
	/// Vector2.right clears row position (keys "0xP" to "9xP") and Vector2.up clears column
	/// position; empty cells are skipped, so a partly filled line is fine.
	/// </summary>
	public static IEnumerator RemoveLine(Vector2 direction, int position) {
		for(int i = 0; i < 10; i++) {
			string key = string.Empty;
			if(direction == Vector2.right) {
				key = i + "x" + position;
			}else if(direction == Vector2.up) {
				key = position + "x" + i;
			}
			if(GridDictionary.ContainsKey(key)) {
				UnityEngine.Object.DestroyImmediate(GridDictionary[key]);
				GridDictionary.Remove(key);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Slots fill in array order, so the array must hold at most three elements. A null element
	/// leaves that slot as it is and only advances the index, and filling a slot destroys its
	/// previous object.
	/// </summary>
	public static IEnumerator PieceTrayNew(JArray piecesData) {
		int index = 0;
		foreach(JToken slot in piecesData) {
			JArray pieceData = slot as JArray;
			if(pieceData == null) { index ++; continue; } // An empty slot of the tray.
			Type type = (Type)pieceData[0].ToObject<int>();
			int[][] positions = pieceData[1].ToObject<int[][]>();
			GameObject PieceObject = new GameObject("Replay_PieceTray_" + index);
			PieceObject.transform.SetParent(Root.transform);
			Vector2 size = Vector2.zero;
			Sprite sprite = ServiceLocator.GetThemeService().GetBlockSprite(type);
			foreach(int[] position in positions) {
				GameObject piece = new GameObject("Replay_PieceTray_" + position[0] + "x" + position[1]);
				piece.AddComponent<SpriteRenderer>().sprite = sprite;
				piece.transform.SetParent(PieceObject.transform);
				piece.transform.localPosition = new Vector2(position[0], position[1] * -1);
				piece.transform.localScale = new Vector3(.9f, .9f, 1);

				size.x = Mathf.Max(size.x, position[0]);
				size.y = Mathf.Max(size.y, position[1]);
			}
			if(PieceTray[index] != null) {
				UnityEngine.Object.DestroyImmediate(PieceTray[index]);
			}
			PieceTray[index] = PieceObject;
			PieceObject.transform.localScale = new Vector3(.6f, .6f, 1);
			Vector3 pos = PieceTrayPositions[index];
			// Centres the piece in a five-cell box at scale 0.6, using the largest x and y
			// offsets; e.g. offsets up to x 2, y 0 shift it right by (5 - 2) / 2 * 0.6 = 0.9 and
			// down by 2.5 * 0.6 = 1.5.
			pos.x += (5 - size.x) / 2 * .6f;
			pos.y -= (5 - size.y) / 2 * .6f;
			PieceObject.transform.localPosition = pos;
			index ++;
		}

		yield return null;
	}

	/// <summary>
	/// Index must be 0 to 2; the slot ends empty whether or not it held a piece.
	/// </summary>
	public static IEnumerator PieceTrayRemove(int index) {
		if(PieceTray[index] != null) UnityEngine.Object.DestroyImmediate(PieceTray[index]);
		PieceTray[index] = null;
		yield return null;
	}

	/// <summary>
	/// Rebinds the canvas to Cam before rendering and restores the previously active RenderTexture
	/// after reading. Each call allocates a new RGB24 texture of the render size and hands it to
	/// the callback.
	/// </summary>
	public static IEnumerator GetScreenshot(Action<Texture2D> callback) {
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		Canvas.GetComponent<Canvas>().worldCamera = Cam;
		Canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		Cam.Render();
		RenderTexture currentRT = RenderTexture.active;
		RenderTexture.active = Render;
		Texture2D texture = new Texture2D(Render.width, Render.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Render.width, Render.height), 0, 0);
		texture.Apply();
		RenderTexture.active = currentRT;
		callback(texture);
		yield return null;
	}
}
