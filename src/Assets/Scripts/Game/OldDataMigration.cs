/*
 * Moves settings and a saved game from the older PlayerPrefs storage into the current services
 * once, guarded by a database flag set at the end. Each old key is read, converted to its new
 * setting and deleted. The old saved-game string is parsed into GameData: grid cells become
 * InitialBlocks through OldColorToType, and tray entries become 5x5 layouts through
 * GetBlockFromCharacterArray. Because a migrated save is started straight away, CheckMigration
 * also builds the UI through Game, and its true result tells the caller to skip its own UI setup.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Theme;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game
{
    public static class OldDataMigration
    {
        /// <summary>
        /// DB flag set at the end of a migration, so CheckMigration does the work at most once.
        /// </summary>
        private const string IS_OLD_DATA_MIGRATED = "is_old_data_migrated";

        private static Type OldColorToType(string cubeColor)
        {
            // Maps legacy colour labels to block types; any unlisted label, including a raw colour
            // string, falls back to Piece_1x1.
            switch (cubeColor)
            {
                case "COLOR0":
                    return Type.Piece_5x1;
                case "COLOR1":
                    return Type.Piece_4x1;
                case "COLOR2":
                    return Type.Piece_3x1;
                case "COLOR3":
                    return Type.Piece_2x1;
                case "COLOR4":
                    return Type.Piece_ShortCorner;
                case "COLOR5":
                    return Type.Piece_1x1;
                case "COLOR6":
                    return Type.Piece_2x2;
                case "COLOR7":
                    return Type.Piece_3x3;
                case "COLOR8":
                    return Type.Piece_LongCorner;
            }

            return Type.Piece_1x1;
        }

        /// <summary>
        /// Pattern characters are read five per row, with '1' marking a block and any other
        /// character Empty.
        /// </summary>
        private static Type[][] GetBlockFromCharacterArray(Type type, string pattern)
        {
            char[] chars = pattern.ToCharArray();
            Type[][] arrayOfArrays = new Type[5][];

            for (int i = 0; i < chars.Length; i++)
            {
                // Rows fill from the last index down: characters 0-4 go to row 4, 5-9 to row 3.
                // The pattern "1100011000" gives rows 4 and 3 as [t,t,E,E,E] and leaves rows 0-2
                // null; more than 25 characters give a negative row and throw.
                var row = 4 - i/5;
                if (i%5 == 0)
                {
                    arrayOfArrays[row] = new Type[5];
                }
                arrayOfArrays[row][i%5] = chars[i] == '1' ? type : Type.Empty;
            }

            return arrayOfArrays;
        }

        public static bool CheckMigration()
        {
            // Already migrated: false tells Game to set up the UI and load saves itself.
            if (ServiceLocator.GetDB().GetBool(IS_OLD_DATA_MIGRATED, false)) return false;

            if (PlayerPrefs.HasKey("bestScore"))
            {
                var bestScore = PlayerPrefs.GetInt("bestScore", 0);
                // The old best only replaces the current high score when it is higher.
                if (bestScore > ServiceLocator.GetHighScore().GetHighScore())
                {
                    ServiceLocator.GetHighScore().NewScore(bestScore);
                }

                PlayerPrefs.DeleteKey("bestScore");
            }

            if (PlayerPrefs.HasKey("selectedTheme"))
            {
                var selectedTheme = PlayerPrefs.GetInt("selectedTheme", 0);
                // Only the value 1 changes the theme; other values leave the setting as it is.
                if (selectedTheme == 1)
                {
                    ServiceLocator.GetSettings().SetSetting(SettingsType.THEME, Theme.NIGHT);
                }

                PlayerPrefs.DeleteKey("selectedTheme");
            }

            if (PlayerPrefs.HasKey("adsDeleted"))
            {
                var adsDeleted = PlayerPrefs.GetInt("adsDeleted", 0);
                if (adsDeleted == 1)
                {
                    ServiceLocator.GetDB().SetBool("removed_ads_key", true);
                }

                PlayerPrefs.DeleteKey("adsDeleted");
            }

            if (PlayerPrefs.HasKey("sndEnabled"))
            {
                var sndEnabled = PlayerPrefs.GetInt("sndEnabled", 1);
                // Only 0 turns sound effects off; any other stored value keeps the current
                // setting.
                if (sndEnabled == 0)
                {
                    ServiceLocator.GetSettings().SetSetting(SettingsType.SFX, false);
                }

                PlayerPrefs.DeleteKey("sndEnabled");
            }

            if (PlayerPrefs.HasKey("saved.game"))
            {
                bool success = false;
                // Starts from the default data, so anything the old string lacks keeps its default
                // value.
                GameData gameData = ServiceLocator.GetGameSettings().GetDefaultGameData();
                List<InitialBlock> blocks = new List<InitialBlock>();
                var currentPieces = new Type[3][][];

                try
                {
                    var gameStateString = PlayerPrefs.GetString("saved.game", string.Empty);

                    // A blank string skips parsing and leaves success false, so no game is
                    // started.
                    if (gameStateString.Trim().Length > 0)
                    {
                        // Field 0 is the score, field 1 the grid, and each later field one tray
                        // piece.
                        var pieces = gameStateString.Split('|');

                        gameData.StartingScore = int.Parse(pieces[0]);
                        string[] gridOrder = pieces[1].Split(',');

                        // grid
                        var count = 0;
                        // 100 comma-separated cells are read with x outer and y inner, so cell k
                        // gives x = k/10 and y = k%10, and an empty cell has no block. Fewer than
                        // 100 cells throw and fail the whole saved game.
                        for (int x = 0; x < 10; x++)
                        {
                            for (int y = 0; y < 10; y++)
                            {
                                if (gridOrder[count] != string.Empty)
                                {
                                    string color;
                                    // A non-empty cell shorter than five characters throws here,
                                    // which also fails the saved game.
                                    if (gridOrder[count].Substring(0, 5) == "COLOR")
                                    {
                                        color = gridOrder[count];
                                    }
                                    else
                                    {
                                        // Hex colours are matched on their red channel rounded to
                                        // three decimals; white or an unmatched value keeps the
                                        // raw string, which OldColorToType turns into Piece_1x1.
                                        var color32 = gridOrder[count].HexToColor();
                                        if (color32 != Color.white)
                                        {
                                            if (Math.Round(color32.r, 3) == 0.361)
                                            {
                                                color = "COLOR8";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.302)
                                            {
                                                color = "COLOR7";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.929)
                                            {
                                                color = "COLOR2";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.596)
                                            {
                                                color = "COLOR6";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.863)
                                            {
                                                color = "COLOR0";
                                            }
                                            else if (Math.Round(color32.r, 3) == 1f)
                                            {
                                                color = "COLOR3";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.906)
                                            {
                                                color = "COLOR1";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.349)
                                            {
                                                color = "COLOR4";
                                            }
                                            else if (Math.Round(color32.r, 3) == 0.494)
                                            {
                                                color = "COLOR5";
                                            }
                                            else
                                            {
                                                color = gridOrder[count];
                                            }
                                        }
                                        else
                                        {
                                            color = gridOrder[count];
                                        }
                                    }
                                    blocks.Add(new InitialBlock(OldColorToType(color), x, y));
                                }
                                count++;
                            }
                        }

                        for (int i = 2; i < pieces.Length; i++)
                        {
                            // A piece entry reads patterns&label:index:position, with patterns
                            // separated by commas.
                            string[] block = pieces[i].Split(':');
                            string[] blockArray = block[0].Split('&');
                            Type type = OldColorToType(blockArray[1]);
                            string[] patterns = blockArray[0].Split(',');
                            string pattern = patterns.Length > 0 ? patterns[0] : null;

                            // The index picks one pattern when in range; otherwise the first is
                            // used.
                            if (patterns.Length > int.Parse(block[1]))
                            {
                                pattern = patterns[int.Parse(block[1])];
                            }

                            if (pattern != null)
                            {
                                int position = 0;
                                float animationPos = float.Parse(block[2]);
                                // The position value picks the slot: 0 or below gives 0, above 0
                                // and below 4 gives 1, 4 or more gives 2, so 2.5 lands in slot 1.
                                // Entries mapped to the same slot overwrite each other.
                                if (animationPos > 0.0f && animationPos < 4.0f)
                                {
                                    position = 1;
                                }
                                else if (animationPos >= 4.0f)
                                {
                                    position = 2;
                                }
                                currentPieces[position] = GetBlockFromCharacterArray(type, pattern);
                            }
                        }
                        success = true;
                    }
                }
                catch (Exception)
                {
                    // Any parse error discards the whole old saved game.
                    success = false;
                }

                // Deleted whether or not parsing worked, so a broken save is not retried.
                PlayerPrefs.DeleteKey("saved.game");

                if (success)
                {
                    // Any save in the current format is cleared so it cannot compete with the
                    // migrated game.
                    ServiceLocator.GetGameSettings().ClearSave();

                    gameData.InitialBlocks = blocks.ToArray();
                    gameData.CurrentPieces = currentPieces;

                    // The UI must exist before the game starts; true marks that a saved game is
                    // present.
                    Game.GetInstance().InitUi(true);
                    Game.GetInstance().StartGame(null, gameData);
                }
                else
                {
                    Game.GetInstance().InitUi(false);
                }
            }
            else
            {
                Game.GetInstance().InitUi(false);
            }

            // Promo values are copied only when present, then every promo key is deleted.
            if (PlayerPrefs.HasKey("promoVersion")) PromoManager.Version = PlayerPrefs.GetInt("promoVersion");
            if (PlayerPrefs.HasKey("promoCurrentVersion")) PromoManager.CurrentVersion = PlayerPrefs.GetInt("promoCurrentVersion");
            if (PlayerPrefs.HasKey("currentDecoration")) PromoManager.CurrentDecoration = PlayerPrefs.GetInt("currentDecoration");
            if (PlayerPrefs.HasKey("lastWelcome")) PromoManager.LastWelcomeMessage = PlayerPrefs.GetString("lastWelcome");
            if (PlayerPrefs.HasKey("promoIOSURL")) PromoManager.IOSURL = PlayerPrefs.GetString("promoIOSURL");
            if (PlayerPrefs.HasKey("promoAndroidURL")) PromoManager.AndroidURL = PlayerPrefs.GetString("promoAndroidURL");
            if (PlayerPrefs.HasKey("promoIconURL")) PromoManager.IconURL = PlayerPrefs.GetString("promoIconURL");
            if (PlayerPrefs.HasKey("promoPictureURL")) PromoManager.PictureURL = PlayerPrefs.GetString("promoPictureURL");

            PlayerPrefs.DeleteKey("promoVersion");
            PlayerPrefs.DeleteKey("promoCurrentVersion");
            PlayerPrefs.DeleteKey("currentDecoration");
            PlayerPrefs.DeleteKey("lastWelcome");
            PlayerPrefs.DeleteKey("promoIOSURL");
            PlayerPrefs.DeleteKey("promoAndroidURL");
            PlayerPrefs.DeleteKey("promoIconURL");
            PlayerPrefs.DeleteKey("promoPictureURL");

            // Set last, after all old keys have been handled.
            ServiceLocator.GetDB().SetBool(IS_OLD_DATA_MIGRATED, true);

            // True tells Game the UI was already set up here.
            return true;
        }
    }
}
