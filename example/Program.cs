/*
 * Runs the game from commands on standard input. It builds the main scene, runs 60 frames, then
 * reads one command per line and hands it to Run until input ends. Commands act on live objects
 * found by reflection through Field, feed mouse and key input across frames, or print the game's
 * state. Each action command runs frames itself, so its effect is in place before the next line is
 * read. End of input quits the application and returns 0.
 */
using System;
using System.Linq;
using System.Threading;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Pieces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BlockType = Assets.Scripts.Game.Component.Blocks.Type;
using BoardGrid = Assets.Scripts.Game.Component.Grid.Grid;

// The player: does the engine's part (data path, scene, frames) and runs commands read from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        // The argument after --data is set as the PERSISTENT_DATA_PATH environment variable before
        // the scene is built.
        int data = Array.IndexOf(args, "--data");
        if (data >= 0)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", args[data + 1]);
        }
        MainScene.Build();
        Frames(60);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with '#' are skipped without echo.
            // Every other line is echoed trimmed after "> " before it runs, so the output shows
            // each command above its result.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            Run(words);
        }
        Engine.ApplicationQuit();
        return 0;
    }

    private static void Run(string[] words)
    {
        // Arguments are read by position and not checked, e.g. "drag 1 3 2" drags tray slot 1 to
        // column 3, row 2.
        switch (words[0])
        {
            case "frames":
                // Unlike Frames, this sleeps 1000 / 60 = 16 ms (integer division) after each
                // frame, so N frames take about N × 16 ms.
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Engine.Frame();
                    Thread.Sleep(1000 / 60);
                }
                break;
            case "click":
                var button = (Button)Field(words[1]);
                // A button is refused when it is not found, inactive in the hierarchy, or not
                // interactable. The message says "not interactable" whenever the button exists and
                // is not interactable, and "not shown" otherwise, including when it is missing.
                if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
                {
                    Console.WriteLine("refused: " + words[1] + (button != null && !button.interactable ? " is not interactable" : " is not shown"));
                    return;
                }
                button.onClick.Invoke();
                Frames(1);
                break;
            case "enter":
            case "exit":
            case "down":
            case "up":
                var value = Field(words[1]);
                // Field may yield a GameObject or a component; for a component, its GameObject
                // receives the event.
                Pointer(value as GameObject ?? ((Component)value).gameObject, words[0]);
                Frames(1);
                break;
            case "drag":
                // The row is optional and defaults to 0. A column of "trash" sends the piece to
                // the trash instead of the board.
                Drag(int.Parse(words[1]), words[2], words.Length > 3 ? int.Parse(words[3]) : 0);
                break;
            case "menu":
                UIManager.Instance.OnMenuItemClicked(Enum.Parse<UIManager.ButtonType>(words[1]));
                Frames(1);
                break;
            case "key":
                // Always presses Escape, whatever word follows. It is held for one frame and then
                // released for one frame.
                Input.SetKey(KeyCode.Escape, true);
                Frames(1);
                Input.SetKey(KeyCode.Escape, false);
                Frames(1);
                break;
            case "pause":
            case "resume":
                Engine.ApplicationPause(words[0] == "pause");
                Frames(1);
                break;
            case "quit":
                Engine.ApplicationQuit();
                Environment.Exit(0);
                break;
            case "state":
                State();
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    // The value of Type.Field on the live component of that type, e.g. MainMenuPanel.PlayButton,
    // or of Object.Field on the live component of the object of that name, e.g. ThemeSelectorNIGHT.Button.
    private static object Field(string name)
    {
        var parts = name.Split('.');
        // A type name is tried first: a type in Game's assembly named parts[0] wins, and the first
        // live object of it is used. Only when no such type exists is parts[0] taken as an object
        // name, picking the first MonoBehaviour with that name that has a public field parts[1].
        var type = typeof(Game).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
        var live = type != null ? UnityEngine.Object.FindObjectOfType(type)
            : UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.name == parts[0] && m.GetType().GetField(parts[1]) != null);
        return live == null ? null : live.GetType().GetField(parts[1]).GetValue(live);
    }

    private static void Pointer(GameObject target, string kind)
    {
        var data = new PointerEventData(EventSystem.current);
        switch (kind)
        {
            case "enter":
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
                break;
            case "exit":
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerExitHandler);
                break;
            case "down":
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
                break;
            case "up":
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
                break;
        }
    }

    private static void Drag(int slot, string column, int row)
    {
        // The trash check comes before the tray lookup, so a hidden trash refuses the drag even
        // when the slot is empty.
        var trash = TrashUI.Instance.TrashButton.gameObject;
        if (column == "trash" && !trash.activeInHierarchy)
        {
            Console.WriteLine("refused: the trash is not shown");
            return;
        }
        var tray = UnityEngine.Object.FindObjectOfType<PieceTray>();
        var piece = tray == null ? null : tray.GetCurrentPieceObjects()[slot];
        if (piece == null)
        {
            Console.WriteLine("refused: no piece in tray slot " + slot);
            return;
        }
        Vector3 mouse;
        // Waits for the piece to stop moving: its position is sampled, a frame runs, and the loop
        // repeats while the position changed. The press then lands where the piece has settled.
        do
        {
            mouse = piece.transform.position;
            Frames(1);
        }
        while (mouse != piece.transform.position);
        MoveMouse(mouse);
        Input.SetMouseButton(0, true);
        Frames(2);
        if (column == "trash")
        {
            // The mouse moves down by half the camera's orthographic size, which is a quarter of
            // the visible height, and is held there for 60 frames. The trash gets a pointer enter
            // before the release and a pointer exit 30 frames after it, so the drop happens while
            // the trash counts as hovered.
            MoveMouse(mouse - new Vector3(0, Camera.main.orthographicSize / 2, 0));
            Frames(60);
            Pointer(trash, "enter");
            Input.SetMouseButton(0, false);
            Frames(30);
            Pointer(trash, "exit");
            Frames(1);
            return;
        }
        var cell = UnityEngine.Object.FindObjectOfType<BoardGrid>().GetGridBlocks()[row][int.Parse(column)].transform.position;
        // This feedback loop runs at most 40 frames. Each frame, the mouse shifts by the x and y
        // gap between the target cell and the piece's first block, e.g. cell (2, 3) and block
        // (1.5, 3.2) move it by (0.5, -0.2). The loop ends early once piece compares equal to
        // null.
        for (int i = 0; i < 40 && piece != null; i++)
        {
            var error = cell - piece.GetBlocks()[0].GetPosition();
            mouse += new Vector3(error.x, error.y, 0);
            MoveMouse(mouse);
            Frames(1);
        }
        Input.SetMouseButton(0, false);
        Frames(30);
    }

    private static void MoveMouse(Vector3 world)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
    }

    private static void State()
    {
        var ui = UIManager.Instance;
        Console.WriteLine("screen: " + ui.CurrentScreenState);
        Console.WriteLine("score: " + ui.lblScore.text + "  best: " + ui.lblMaxScore.text + "  menu best: " + TopPanel.Instance.ScoreLabel.text
            + "  challenge best: " + TopPanel.Instance.ChallengeScoreLabel.text);

        var grid = UnityEngine.Object.FindObjectOfType<BoardGrid>();
        if (grid == null)
        {
            Console.WriteLine("board: none");
        }
        else
        {
            foreach (var row in grid.GetGridBlocks())
            {
                Console.WriteLine("  " + new string(row.Select(b => Cell(b.GetBlockType())).ToArray()));
            }
            // The tray is looked up only when a board exists. Each slot prints "empty" or its
            // shape from Shape, e.g. "11/1.".
            var pieces = UnityEngine.Object.FindObjectOfType<PieceTray>().GetCurrentPieceObjects();
            for (int i = 0; i < pieces.Length; i++)
            {
                Console.WriteLine("tray " + i + ": " + (pieces[i] == null ? "empty" : Shape(pieces[i].GetPieceData())));
            }
            Console.WriteLine("sprites: board " + grid.GetGridBlocks()[0][0].GetComponent<SpriteRenderer>().sprite.name + "  blocks "
                + string.Join(" ", pieces.Where(p => p != null).Select(p => p.GetBlocks()[0].GetComponent<SpriteRenderer>().sprite.name)));
        }

        var gameOver = GameOverPanel.Instance;
        Console.WriteLine("game over panel: " + gameOver.isShown + " (" + gameOver.currentType + ", score " + gameOver.ScoreLabel.text
            + (gameOver.ReasonLabel.gameObject.activeSelf ? ", " + gameOver.ReasonLabel.text : "") + ")  themes: " + ThemeBrowser.Instance.isShown + " (height " + ThemeBrowser.Instance.ThemeBrowserPanel.sizeDelta.y + ")"
            + "  remove ads: " + BuyLivesPanel.Instance.isShown + "  popup: " + PopupPanel.Instance.Container.activeSelf);
        Console.WriteLine("settings: " + ui.SettingsContainer.activeInHierarchy + "  friends: " + ui.FriendsContainer.activeInHierarchy
            + "  trash: " + TrashUI.Instance.TrashContainer.activeSelf + " (count " + TrashUI.Instance.TrashButton.GetComponent<Animator>().GetInteger("Count")
            + ", play " + TrashUI.Instance.PlayImage.gameObject.activeSelf + ", video " + TrashUI.Instance.VideoPlaceHolder.gameObject.activeSelf + ")  promo: " + PromoManager.Instance.isShown
            + "  credits: " + ui.creditsPanel.gameObject.activeSelf + "  share picture: " + SharePicturePanel.Instance.Container.activeSelf
            + Preview(SharePicturePanel.Instance.Preview) + "  share gif: " + ShareGifPanel.Instance.Container.activeSelf
            + (ShareGifPanel.Instance.Container.activeSelf ? " " + ShareGifPanel.Instance.PercentageText.text : "") + Preview(ShareGifPanel.Instance.Preview));
        Console.WriteLine("friends list: " + string.Join(", ", FriendsPanel.Instance.FriendsGrid.GetComponentsInChildren<FriendScoreItem>()
            .Select(f => f.NameLabel.text + " " + f.ScoreLabel.text + (f.Picture.gameObject.activeSelf ? " (picture " + f.Picture.sprite.texture.width + "x" + f.Picture.sprite.texture.height + ")" : ""))));
        Console.WriteLine("theme: " + ServiceLocator.GetThemeService().GetCurrentTheme() + "  background: " + (Color32)Camera.main.backgroundColor
            + "  popup background: " + (Color32)GameOverPanel.Instance.BackGround.color + "  theme icon: " + MainMenuPanel.Instance.ThemeIcon.sprite?.name);
        Console.WriteLine("theme selectors: " + string.Join(", ", ThemeBrowser.Instance.ThemeSelectors
            .Select(s => s.Theme + (s.UseLabel.gameObject.activeSelf ? " Use" : " Buy " + s.PriceLabel.text))));
        Console.WriteLine("sound off icon: settings " + SettingsPanel.Instance.SFX_disabledIcon.gameObject.activeSelf + "  pause " + gameOver.SFX_disabledIcon.gameObject.activeSelf
            + "  credits text y " + ui.creditsPanel.label.transform.localPosition.y.ToString("0") + "  credits alpha " + ui.creditsPanel.Background.color.a.ToString("0.00"));
        Console.WriteLine("popup text: " + PopupPanel.Instance.MessageLabel.text);
        Console.WriteLine("remove ads label: " + BuyLivesPanel.Instance.LivesLabel.text);
    }

    // The texture a share panel shows: its size and which texture object it is.
    private static string Preview(RawImage image)
    {
        var texture = image.texture;
        // RuntimeHelpers.GetHashCode gives the identity hash and ignores any override. The same
        // texture object keeps its number between state calls, while a new texture of equal size
        // normally shows a different one.
        return texture == null ? "" : " (preview " + texture.width + "x" + texture.height + " #"
            + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(texture) + ")";
    }

    private static char Cell(BlockType type)
    {
        // Each block type other than Empty prints as '0' plus its enum value, e.g. 3 prints '3'.
        // Values above 9 run past '9' to ':' and beyond.
        return type == BlockType.Empty ? '.' : (char)('0' + (int)type);
    }

    // The piece's filled rows, cut to its bounding box, rows separated by '/'.
    private static string Shape(BlockType[][] data)
    {
        // Every all-empty row is dropped. Left and right are then the smallest first-filled and
        // largest last-filled columns over the remaining rows. E.g. rows [. . .], [. 1 1], [. 1 .]
        // keep two rows with left 1 and right 2, giving "11/1.".
        var rows = data.Where(r => r.Any(t => t != BlockType.Empty)).ToArray();
        int left = rows.Min(r => Array.FindIndex(r, t => t != BlockType.Empty));
        int right = rows.Max(r => Array.FindLastIndex(r, t => t != BlockType.Empty));
        return string.Join("/", rows.Select(r => new string(r.Skip(left).Take(right - left + 1).Select(Cell).ToArray())));
    }
}

