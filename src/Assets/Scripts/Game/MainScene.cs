/*
 * Builds the whole scene in code: an orthographic camera, an inactive Templates holder with the UI
 * canvas and two extra canvases, and a Game object whose uiPrefab is that canvas. Each UI
 * component gets its own child GameObject named after its type. Fill then uses reflection to give
 * each still-null public GameObject, Component or Sprite field a blank child or placeholder, so
 * those fields are not null. Order matters: fields such as ui.MainMenuContainer exist only after
 * Fill(ui, c) has run, and fields set by hand before a Fill are kept because Fill only fills
 * nulls.
 */
using System;
using System.Reflection;
using Assets.Scripts.Framework.Services.Theme;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game
{
    // Creates what the main scene holds: the camera, the UI template, the theme canvases and the Game object.
    public static class MainScene
    {
        public static Game Build()
        {
            var cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>().orthographic = true;
            // At z = -10 the camera, which looks along +z, sees objects placed at z = 0.
            cameraObject.transform.position = new Vector3(0, 0, -10);

            var holder = new GameObject("Templates");
            // Because the holder is inactive, the components created under it are not awakened, so
            // the UI built here is an inactive template.
            holder.SetActive(false);
            var ui = BuildUi(holder.transform);
            BuildThemeCanvases(holder.transform);

            var gameObject = new GameObject("Game");
            // Game is added while its object is inactive, so uiPrefab is assigned before Game's
            // Awake runs on activation.
            gameObject.SetActive(false);
            var game = gameObject.AddComponent<Game>();
            game.uiPrefab = ui;
            gameObject.SetActive(true);
            return game;
        }

        private static GameObject BuildUi(Transform holder)
        {
            var canvas = Child(holder, "Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasGroup>();
            var c = canvas.transform;

            // The UIManager fields set below by hand are kept by Fill(ui, c), which creates the
            // rest; MainMenuContainer, TopMenuContainer, GameOverBottomPanel and TrashContainer
            // are therefore read only after that call.
            var ui = canvas.AddComponent<UIManager>();
            ui.UICanvas = canvas;
            ui.BottomMenuContainer = Child(c, "BottomMenuContainer");
            var buttonMenu = Child(ui.BottomMenuContainer.transform, "ButtonMenu");
            ui.SettingsContainer = Child(buttonMenu.transform, "SettingsContainer");
            ui.FriendsContainer = Child(buttonMenu.transform, "FriendsContainer");
            ui.GameScoreContainer = Child(c, "GameScoreContainer");
            ui.GameSettingsButton = Blank<Button>(ui.GameScoreContainer.transform, "GameSettingsButton");
            ui.lblScore = Blank<Text>(ui.GameScoreContainer.transform, "lblScore");
            ui.ThemeBrowserContainer = Child(c, "ThemeBrowserContainer");
            ui.ShareGifContainer = Child(c, "ShareGifContainer");
            ui.creditsPanel = Panel<CreditsPanel>(c);
            // The credits panel's own fields are created under the panel itself; it is hidden only
            // at the end of BuildUi.
            Fill(ui.creditsPanel, ui.creditsPanel.transform);
            Fill(ui, c);

            var mainMenu = Panel<MainMenuPanel>(c);
            // Assigned before Fill so the main menu shares the score container's pause button
            // instead of getting a blank of its own.
            mainMenu.IngamePauseButton = ui.GameSettingsButton;
            Fill(mainMenu, ui.MainMenuContainer.transform);
            Fill(Panel<TopPanel>(c), ui.TopMenuContainer.transform);

            var settings = Panel<SettingsPanel>(c);
            settings.ButtonMenu = buttonMenu;
            // SettingsButtonContainer is created by hand under SettingsContainer, and the settings
            // panel's remaining blanks are placed inside it.
            settings.SettingsButtonContainer = Child(ui.SettingsContainer.transform, "SettingsButtonContainer");
            Fill(settings, settings.SettingsButtonContainer.transform);

            var friends = Panel<FriendsPanel>(c);
            // FriendItem sits directly under the holder rather than the canvas, and its
            // FriendScoreItem fields are filled under it.
            friends.FriendItem = Child(holder, "FriendItem");
            Fill(friends.FriendItem.AddComponent<FriendScoreItem>(), friends.FriendItem.transform);
            friends.ScrollContainer = Child(ui.FriendsContainer.transform, "ScrollContainer");
            friends.ScrollContainer.AddComponent<ScrollRect>();
            friends.FriendsGrid = Child(friends.ScrollContainer.transform, "FriendsGrid");
            Fill(friends, ui.FriendsContainer.transform);

            var gameOver = Popup<GameOverPanel>(c);
            // Placed under GameOverBottomPanel, which Fill(ui, c) created; Fill(gameOver, null)
            // then puts the panel's other blanks under the panel's Container.
            gameOver.HideGameOverButton = Blank<Button>(ui.GameOverBottomPanel.transform, "HideGameOverButton");
            gameOver.HideGameOverButton.gameObject.AddComponent<HideGameOverButton>();
            Fill(gameOver, null);
            Fill(Popup<BuyLivesPanel>(c), null);
            Fill(Popup<PopupPanel>(c), null);

            var browser = Panel<ThemeBrowser>(c);
            browser.Container = ui.ThemeBrowserContainer;
            // Enum.GetValues returns the themes in value order, so selector i matches theme i; ICE
            // gets a child named ThemeSelectorICE, with its Theme set before its Fill.
            var themes = (Theme[])Enum.GetValues(typeof(Theme));
            browser.ThemeSelectors = new ThemeSelector[themes.Length];
            for (int i = 0; i < themes.Length; i++)
            {
                browser.ThemeSelectors[i] = Blank<ThemeSelector>(browser.Container.transform, "ThemeSelector" + themes[i]);
                browser.ThemeSelectors[i].Theme = themes[i];
                Fill(browser.ThemeSelectors[i], browser.ThemeSelectors[i].transform);
            }
            // The browser is filled after its ThemeSelectors array is complete, so Fill finds
            // every element non-null and keeps them.
            Fill(browser, browser.Container.transform);
            ui.ThemeBrowserContainer.SetActive(false);

            var shareGif = Panel<ShareGifPanel>(c);
            shareGif.Container = ui.ShareGifContainer;
            Fill(shareGif, shareGif.Container.transform);
            ui.ShareGifContainer.SetActive(false);
            var sharePicture = Popup<SharePicturePanel>(c);
            Fill(sharePicture, null);
            // Container exists because Popup created it, and Fill(sharePicture, null) filled the
            // panel's fields under it.
            sharePicture.Container.SetActive(false);

            var trash = Panel<TrashUI>(c);
            trash.TrashContainer = ui.TrashContainer;
            trash.TrashButton = Blank<Button>(ui.TrashContainer.transform, "TrashButton");
            trash.TrashButton.gameObject.AddComponent<TrashButton>();
            trash.TrashButton.gameObject.AddComponent<Animator>();
            Fill(trash, trash.TrashButton.transform);
            // PlayImage is created by Fill(trash, ...) under the trash button, so it can only be
            // hidden after that call.
            trash.PlayImage.gameObject.SetActive(false);

            var promo = Popup<PromoManager>(c);
            // The promo button is placed under its own PromoButtonHolder child of the main menu
            // container, which Fill(ui, c) created.
            promo.MainMenuPromoButton = Blank<Button>(Child(ui.MainMenuContainer.transform, "PromoButtonHolder").transform, "MainMenuPromoButton");
            Fill(promo, null);

            // ThemeManager's blanks go directly under the canvas; ABTestThemeManager and
            // ParseManager are only added, with no fields filled.
            Fill(Panel<ThemeManager>(c), c);
            Panel<ABTestThemeManager>(c);
            Panel<ParseManager>(c);
            ui.creditsPanel.gameObject.SetActive(false);
            return canvas;
        }

        private static void BuildThemeCanvases(Transform holder)
        {
            var screenshot = Child(holder, "ScreenshotCanvas");
            screenshot.AddComponent<Canvas>();
            // The screenshot canvases get only the children named here and no Fill, so any other
            // fields their users need are not created.
            Blank<Text>(screenshot.transform, "ScoreLabel");
            Resources.Add("Themes/ScreenshotCanvas", screenshot);

            var gif = Child(holder, "GIFCanvas");
            gif.AddComponent<Canvas>();
            Blank<Text>(gif.transform, "ScoreLabel");
            Blank<Text>(gif.transform, "MaxScoreLabel");
            Blank<Image>(gif.transform, "CupIcon");
            Resources.Add("Themes/GIFCanvas", gif);
        }

        private static T Panel<T>(Transform parent) where T : UnityEngine.Component
        {
            // The child is named after the component type, so Panel<TopPanel> creates a child
            // called "TopPanel".
            return Blank<T>(parent, typeof(T).Name);
        }

        private static T Popup<T>(Transform parent) where T : PopupRoot
        {
            // Container must exist before any Fill(panel, null), which uses it as the parent for
            // the panel's blanks.
            var panel = Panel<T>(parent);
            panel.Container = Child(panel.transform, "Container");
            return panel;
        }

        private static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            // With worldPositionStays false, the child keeps a default local transform instead of
            // being adjusted to keep its world position.
            go.transform.SetParent(parent, false);
            return go;
        }

        private static T Blank<T>(Transform parent, string name) where T : class
        {
            // T may be GameObject or a Component type; the object from the untyped overload is
            // cast back to T.
            return (T)Blank(typeof(T), parent, name);
        }

        // A blank child named after the field: a GameObject, or one carrying a component of the field's type.
        private static object Blank(System.Type type, Transform parent, string name)
        {
            var go = Child(parent, name);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (type == typeof(Button))
            {
                // A Button gets an Image as its target graphic, so it has a graphic to show and to
                // tint on interaction.
                go.AddComponent<Button>().targetGraphic = go.AddComponent<Image>();
            }
            // For Button, GetComponent finds the component added just above; every other Component
            // type is added here.
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        // Fills each still-null public object field (and array element) of the component with a blank child of
        // parent, the component's Container when parent is null; Sprite fields get a blank sprite named after the field.
        private static void Fill(UnityEngine.Component component, Transform parent)
        {
            // A null parent is allowed only for PopupRoot components whose Container is already
            // set, as Popup ensures; any other component fails this cast.
            parent = parent ?? ((PopupRoot)component).Container.transform;
            // Only public instance fields are visited; an array field is judged by its element
            // type, so a Sprite[] or Button[] is handled like a single field.
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                // A Sprite field gets a 1x1 placeholder named after the field only when it is
                // null; a sprite set earlier is kept.
                if (type == typeof(Sprite) && field.GetValue(component) == null)
                {
                    var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                    sprite.name = field.Name;
                    field.SetValue(component, sprite);
                }
                else if (type == typeof(GameObject) || typeof(UnityEngine.Component).IsAssignableFrom(type))
                {
                    // A null array becomes a one-element array; an existing array keeps its length
                    // and only its null elements are filled, each named after the field plus its
                    // index, so element 2 gets the field name followed by 2.
                    var array = field.FieldType.IsArray ? (Array)field.GetValue(component) ?? Array.CreateInstance(type, 1) : null;
                    for (int i = 0; array != null && i < array.Length; i++)
                    {
                        array.SetValue(array.GetValue(i) ?? Blank(type, parent, field.Name + i), i);
                    }
                    // A non-array field keeps any existing value; otherwise it gets a blank child
                    // named exactly as the field.
                    field.SetValue(component, array ?? field.GetValue(component) ?? Blank(type, parent, field.Name));
                }
            }
        }
    }
}
