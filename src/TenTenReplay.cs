/*
 * Records a game session as a stream of JSON actions in a file under persistent data, then replays
 * that file into an offscreen scene to build an animated GIF. Message bus events start coroutines
 * that append "[actionType, data]," entries through one shared static writer. Score updates are
 * only flagged and are written just before the next block placement or line removal, or when the
 * writer is closed. RecordGIF closes the writer and parses the whole file. It replays every action
 * through TenTenReplayScene, captures frames for the last stretch of moves and hands them to
 * GIFGenerator for encoding, polling a static cancel flag between steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using Newtonsoft.Json;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Component.Grid;
using Newtonsoft.Json.Linq;
using Assets.Scripts.Framework.Services;
using Type = Assets.Scripts.Game.Component.Blocks.Type;
using Event = Assets.Scripts.Game.Component.MBus.Event;

public class TenTenReplay {


	/// <summary>
	/// Shared by every static method; null means no open file. Init opens it lazily in append mode,
	/// so events arriving before NewSession add to whatever session file already exists.
	/// </summary>
	private static StreamWriter Writer;
	/// <summary>
	/// RecordGIF reads this same file back and deletes it after a successful encode.
	/// </summary>
	private static string SessionPath = Path.Combine(Application.persistentDataPath, "replay.json");
	private static GIFGenerator GIF;
	/// <summary>
	/// Set by CancelRecording and polled by RecordGIF between steps; RecordGIF clears it when it
	/// starts.
	/// </summary>
	private static bool CancelRecord = false;

	/// <summary>
	/// LastScore holds the newest score and ScoreQueued marks it as not yet written; repeated
	/// updates overwrite LastScore, so only the latest value between two moves reaches the file.
	/// </summary>
	private static int LastScore = 0;
	private static bool ScoreQueued = false;


	private class BlockGroup {
		public Type Type;
		public List<int[]> Positions = new List<int[]>();
	}

	/// <summary>
	/// The integer values are what the file stores and RecordGIF reads back (SCORE 1, ADD_BLOCKS 2,
	/// REMOVE_LINE 3, PIECE_TRAY_NEW 4, PIECE_TRAY_REMOVE 5), so reordering members changes the
	/// meaning of existing session files.
	/// </summary>
	private enum ActionType {
		NONE,
		SCORE,
		ADD_BLOCKS,
		REMOVE_LINE,
		PIECE_TRAY_NEW,
		PIECE_TRAY_REMOVE
	}

	/// <summary>
	/// Stored as the second element of a REMOVE_LINE entry: HORIZONTAL is 1, VERTICAL is 2.
	/// </summary>
	private enum RemoveLineDirection {
		NONE,
		HORIZONTAL,
		VERTICAL
	}

	private static void Init() {
		if(Writer == null) {
			Writer = new StreamWriter(SessionPath, true, System.Text.Encoding.UTF8);
			Writer.AutoFlush = false;
		}
	}

	/// <summary>
	/// Each entry is a two-element JSON array followed by a comma, e.g. removing tray slot 1 writes
	/// "[5,1],", so the file is not valid JSON on its own until RecordGIF trims and wraps it.
	/// Flushing on every write keeps the file current even though AutoFlush is off.
	/// </summary>
	private static void AppendData(ActionType type, System.Object data) {
		Init();
		Writer.Write(JsonConvert.SerializeObject(new System.Object[] {(int)type, data}) + ",");

		Writer.Flush();
	}

	/// <summary>
	/// Each handled topic starts a coroutine on the Game instance and other topics are ignored; the
	/// casts assume the payload keys "index", "blocks", "strings" and "score" hold those types.
	/// </summary>
	public static void OnMessageBusEvent(Event e) {
		Init();
		switch(e.Topic) {
			case Topic.PieceTrayNew: Game.GetInstance().StartCoroutine(PieceTrayNew((PieceTray)e.Origin)); break;
			case Topic.PieceTrayRemove: Game.GetInstance().StartCoroutine(PieceTrayRemove((int)e.Data["index"])); break;
			case Topic.BlocksPlace: Game.GetInstance().StartCoroutine(AddBlocks(e.Data["blocks"] as Block[])); break;
			case Topic.DestroyLine: Game.GetInstance().StartCoroutine(RemoveLines(e.Data["strings"] as List<List<GridBlock>>)); break;
			case Topic.ScoreUpdate: Game.GetInstance().StartCoroutine(UpdateScore((int)e.Data["score"])); break;
		}
	}

	/// <summary>
	/// Init runs first, so the old writer is always non-null here and gets closed and its file
	/// deleted before a fresh, truncating writer opens. The queued score and any previous GIF
	/// reference are cleared too.
	/// </summary>
	public static IEnumerator NewSession() {
		Init();
		if(Writer != null) {
			Writer.Flush();
			Writer.Dispose();
			Writer.Close();
			File.Delete(SessionPath);
		}
		Writer = new StreamWriter(SessionPath, false, System.Text.Encoding.UTF8);
		Writer.AutoFlush = false;
		LastScore = 0;
		ScoreQueued = false;
		GIF = null;

		yield return null;
	}


	/// <summary>
	/// Writes one element per tray slot in slot order, null for an empty slot, so the replay keeps
	/// slot indices aligned. Each piece's type comes from its first block, e.g. a two-block piece
	/// gives [type, [[0,0],[1,0]]].
	/// </summary>
	private static IEnumerator PieceTrayNew(PieceTray pieceTray) {
		List<object[]> data = new List<object[]>();
		Piece[] pieces = pieceTray.GetCurrentPieceObjects();
		foreach(Piece piece in pieces) {
			if(piece != null) {
				Block[] blocks = piece.GetBlocks();
				Type type = blocks[0].GetBlockType();
				List<int[]> positions = new List<int[]>();
				foreach(Block block in blocks) {
					positions.Add(new int[]{block.GetX(), block.GetY()});
				}
				data.Add(new object[] {(int)type, positions});
			} else {
				data.Add(null);
			}
		}
		AppendData(ActionType.PIECE_TRAY_NEW, data);
		yield return null;
	}

	private static IEnumerator PieceTrayRemove(int index) {
		AppendData(ActionType.PIECE_TRAY_REMOVE, index);
		yield return null;
	}

	/// <summary>
	/// The pending score is written first so it lands in the file ahead of this placement. At least
	/// one block is required because the type is read from blocks[0].
	/// </summary>
	private static IEnumerator AddBlocks(Block[] blocks) {
		Init();
		yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());
		Type type = blocks[0].GetBlockType();
		List<int[]> positions = new List<int[]>();
		foreach(Block block in blocks) {
			positions.Add(new int[]{block.GetX(), block.GetY()});
		}
		AppendData(ActionType.ADD_BLOCKS, new object[] {(int)type, positions});
		yield return null;
	}

	/// <summary>
	/// Direction comes from the first two blocks of each line: equal X means a column stored by
	/// that X, and equal Y means a row stored by that Y. If both match, the Y test runs second and
	/// wins; if neither matches, nothing is written. Each line needs at least two blocks.
	/// </summary>
	private static IEnumerator RemoveLines(List<List<GridBlock>> strings) {
		Init();
		yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());
		foreach(List<GridBlock> str in strings) {
			RemoveLineDirection type = RemoveLineDirection.NONE;
			int v = 0;
			if(str[0].GetX() == str[1].GetX()) {
				type = RemoveLineDirection.VERTICAL;
				v = str[0].GetX();
			}
			if(str[0].GetY() == str[1].GetY()) {
				type = RemoveLineDirection.HORIZONTAL;
				v = str[0].GetY();
			}
			if(type != RemoveLineDirection.NONE) {
				AppendData(ActionType.REMOVE_LINE, new object[] {v, (int)type});
			}
		}
		yield return null;
	}

	/// <summary>
	/// Only marks the score as pending; CheckScoreQueue writes it later.
	/// </summary>
	private static IEnumerator UpdateScore(int score) {
		Init();
		LastScore = score;
		ScoreQueued = true;

		yield return null;
	}

	private static IEnumerator CheckScoreQueue() {
		Init();
		if(!ScoreQueued) yield break; // No need to save score every time, save on demand only.
		ScoreQueued = false;
		AppendData(ActionType.SCORE, LastScore);
		yield return null;
	}

	/// <summary>
	/// Writes any pending score before closing, then nulls Writer so the next Init reopens the file
	/// in append mode.
	/// </summary>
	public static IEnumerator Destroy() {
		if(Writer != null) {
			yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());
			Writer.Flush();
			Writer.Dispose();
			Writer.Close();
			Writer = null;
		}
		yield return null;
	}

	public static Texture2D[] GetFrames() {
		// Empty array when no recording has created a generator yet.
		if(GIF == null) return new Texture2D[0];
		return GIF.GetFrames();
	}

	public static void ReleaseFrames() {
		if(GIF == null) return;
		GIF.Destroy();
	}

	/// <summary>
	/// Only sets the flag; RecordGIF notices it at its next check and runs CanceledRecording.
	/// </summary>
	public static IEnumerator CancelRecording() {
		CancelRecord = true;
		yield return null;
	}
	/// <summary>
	/// Cancel tear-down: stops the encoder if one exists, removes the replay scene and closes the
	/// session writer.
	/// </summary>
	private static IEnumerator CanceledRecording() {
		if(GIF != null) yield return Game.GetInstance().StartCoroutine(GIF.Cancel());
		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.Destroy());
		yield return Game.GetInstance().StartCoroutine(Destroy());
		yield return null;
	}

	public static IEnumerator RecordGIF(Action<float> OnProgress, Action<int, Texture2D, bool> OnFrameReady, Action<bool, string> OnComplete) {
		CancelRecord = false;
		OnProgress(0);
		Init();
		// Closing the writer here writes any pending score, so the file read below is complete.
		yield return Game.GetInstance().StartCoroutine(Destroy());

		string sessionStr = string.Empty;

		using(StreamReader reader = new StreamReader(SessionPath, System.Text.Encoding.UTF8)) {
			sessionStr = reader.ReadToEnd();
			reader.Close();
			reader.Dispose();
		}
		// Turns "a,b," into "[a,b]" so the session parses as one JSON array of entries.
		sessionStr = "[" + sessionStr.Trim(",".ToCharArray()) + "]";

		JArray session = JArray.Parse(sessionStr);

		File.Delete(Path.Combine(Application.persistentDataPath, "replay.gif"));
		GIF = new GIFGenerator(Path.Combine(Application.persistentDataPath, "replay.gif"), 200, GIFGenerator.GIFRepeat.REPEAT);

		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.Init(505, 405));

		int score = 0;
		int moves = 0;
		int startRecordingIndex = 0;
		// Walks backwards counting ADD_BLOCKS, REMOVE_LINE and PIECE_TRAY_NEW entries while
		// keeping the highest SCORE seen. At the hundredth such entry, its index becomes the first
		// one captured; e.g. in a 400-entry session whose hundredth move from the end sits at 250,
		// frames start at 250. With fewer than 100 moves the loop runs out and capture starts at
		// 0.
		for(int j = session.Count - 1; j >= 0; j --) {
			if(CancelRecord) {
				yield return Game.GetInstance().StartCoroutine(CanceledRecording());
				yield break;
			}
			JArray action = (JArray)session[j];

			ActionType type = (ActionType)action[0].ToObject<int>();
			if(type == ActionType.SCORE) {
				score = Mathf.Max(score, action[1].ToObject<int>());
			}
			if(type == ActionType.ADD_BLOCKS || type == ActionType.REMOVE_LINE || type == ActionType.PIECE_TRAY_NEW) {
				moves ++;
			}
			if(moves >= 100) {
				startRecordingIndex = j;
				break;
			}
		}

		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.MaxScore(score));
		OnProgress(0.1f);

		int i = 0;
		// Every entry is replayed, including those before startRecordingIndex, so board and tray
		// are correct when capture begins. The counter i indexes entries exactly as j did in the
		// backward scan.
		foreach(JArray action in session) {
			if(CancelRecord) {
				yield return Game.GetInstance().StartCoroutine(CanceledRecording());
				yield break;
			}

			ActionType type = (ActionType)action[0].ToObject<int>();
			bool newFrame = false;
			if(type == ActionType.SCORE) {
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.Score(action[1].ToObject<int>()));
			} else if(type == ActionType.ADD_BLOCKS) {
				JArray data = (action[1] as JArray);
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.AddBlocks((Type)data[0].ToObject<int>(), data[1].ToObject<int[][]>()));
				// The frame is taken before FixSizeLastBlocks, so the newly placed blocks appear
				// at their smaller scale in this frame and are enlarged only afterwards.
				if(i >= startRecordingIndex) {	
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
					newFrame = true;
				}
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.FixSizeLastBlocks());
			} else if(type == ActionType.REMOVE_LINE) {
				JArray data = (action[1] as JArray);
				int position = data[0].ToObject<int>();
				RemoveLineDirection direction = (RemoveLineDirection)data[1].ToObject<int>();
				// HORIZONTAL maps to Vector2.right (clear a row) and anything else to Vector2.up
				// (clear a column), matching the keys TenTenReplayScene.RemoveLine builds.
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.RemoveLine(direction == RemoveLineDirection.HORIZONTAL ? Vector2.right : Vector2.up, position));
				if(i >= startRecordingIndex) {
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
					newFrame = true;
				}
			} else if(type == ActionType.PIECE_TRAY_NEW) {
				JArray data = (action[1] as JArray);
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.PieceTrayNew(data));
				if(i >= startRecordingIndex) {
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
					newFrame = true;
				}
			} else if(type == ActionType.PIECE_TRAY_REMOVE) {
				int index = action[1].ToObject<int>();
				yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.PieceTrayRemove(index));
			}
			if(CancelRecord) {
				yield return Game.GetInstance().StartCoroutine(CanceledRecording());
				yield break;
			}
			if(newFrame) {
				Texture2D[] frames = GIF.GetFrames();
				// The last argument is true only when the entry just handled is the final one in
				// the session.
				OnFrameReady(frames.Length - 1, frames[GIF.GetFrames().Length-1],  i == session.Count - 1); // Return frame to show preview of it on UI
			}
			if(CancelRecord) {
				yield return Game.GetInstance().StartCoroutine(CanceledRecording());
				yield break;
			}
			i ++;
			// Integer division, so the value steps through whole numbers from 0 to 30; e.g. i = 5
			// of 20 entries gives 150 / 20 = 7.
			OnProgress(30 * i / session.Count); // 30% of progress is counting replay and taking screenshosts at the moment.
		}
		if(CancelRecord) {
			yield return Game.GetInstance().StartCoroutine(CanceledRecording());
			yield break;
		}
		// The closing frame gets a delay of 1500 instead of 200, holding the final board longer.
		yield return Game.GetInstance().StartCoroutine(TakeScreenshot(true));
		if(CancelRecord) {
			yield return Game.GetInstance().StartCoroutine(CanceledRecording());
			yield break;
		}
		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.Destroy()); // Now deleting GIFS Scene, no need it anymore
		if(CancelRecord) {
			yield return Game.GetInstance().StartCoroutine(CanceledRecording());
			yield break;
		}

		yield return new WaitForEndOfFrame();
		if(CancelRecord) {
			yield return Game.GetInstance().StartCoroutine(CanceledRecording());
			yield break;
		}

		// Encoder progress, read as 0 to 100, is mapped onto 30 to 100; e.g. 50 gives 30 + 70 * 50
		// / 100 = 65. The session file is deleted only on success, so it remains after a failed
		// encode.
		yield return Game.GetInstance().StartCoroutine(GIF.Finish(delegate(float progress) {
			if(CancelRecord) {
				Game.GetInstance().StartCoroutine(CanceledRecording());
				return;
			}
			OnProgress(30 + 70 * progress / 100); // 100% - 30% = 70% of progress is encoding of image.
		}, delegate(bool error, string path) {
			if(!error) File.Delete(SessionPath);
			OnComplete(error, path);
		}));

		yield return null;
	}

	private static IEnumerator TakeScreenshot(){
		yield return Game.GetInstance().StartCoroutine(TakeScreenshot(false));
	}

	/// <summary>
	/// Renders the scene once and adds the captured texture to the generator, so GIF must already
	/// be set, as RecordGIF does before replaying.
	/// </summary>
	private static IEnumerator TakeScreenshot(bool last){
		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.GetScreenshot(delegate(Texture2D texture) {
			GIF.AddFrame(texture, last ? 1500 : 200);
		}));
	}
}
