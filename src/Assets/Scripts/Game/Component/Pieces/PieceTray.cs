/*
 * Holds up to three pieces in fixed slots beside the board, spawns them either from saved layouts
 * or from the piece generator, and tells the board's message bus when a batch arrives or a piece
 * leaves. Slot positions and scale are computed once in Init from the board's camera size, so a
 * tray has to be made with NewPieceTray and not by adding the component directly. _pieceCount
 * tracks filled slots: every spawn raises it and every removal lowers it. HasAvailableMove and
 * GetCurrentPieces read the same slot array, letting callers test for game over and save the tray.
 */
#region Using Directives

using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Data;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

#endregion

namespace Assets.Scripts.Game.Component.Pieces
{
    public class PieceTray : MonoBehaviour
    {
        private Board _board;
        /// <summary>
        /// One entry per tray slot, where null means the slot is empty; its length of three bounds
        /// both preset and batch counts.
        /// </summary>
        private readonly Piece[] _currentPieces = new Piece[3];
        /// <summary>
        /// Local x of each slot's centre, filled by Init.
        /// </summary>
        private readonly float[] _pos = new float[3];
        private float _cubeScale = 1f;
        private int _pieceCount;
        private PieceGenerator _pieceGenerator;
        private PieceData[] _rawPieceData;
        private float _width;

        public static PieceTray NewPieceTray(PieceData[] pieces, Type[][][] currentPieces, Board board, Vector3 pos)
        {
            var trayObject = new GameObject("Piece Tray");
            trayObject.transform.parent = board.gameObject.transform;
            trayObject.transform.position = pos;
            PieceTray tray = trayObject.AddComponent<PieceTray>();
            tray.Init(pieces, currentPieces, board);
            return tray;
        }

        private void Init(PieceData[] pieceData, Type[][][] currentPieces, Board parent)
        {
            _rawPieceData = pieceData;
            _board = parent;
            _width = _board.GetCameraSize();
            // Scales pieces so seventeen cube widths span the camera width; after scaling one cube
            // is _width/17 wide.
            _cubeScale = (_width/17f)/Board.GetCubeSize();

            for (int i = 0; i < 3; i++)
            {
                // Slot i is centred 6i+2.5 cube widths from the left edge, so slots sit six cubes
                // apart. With a width of 17, one scaled cube is 1 unit and the slots land at -6, 0
                // and 6.
                _pos[i] = -_width/2 + (i*5 + i + 2.5f)*Board.GetCubeSize()*_cubeScale;
            }

            _pieceGenerator = new PieceGenerator(pieceData);

            // Runs after _pos and _cubeScale are set, since preset pieces are placed with them.
            AddPresetPieces(currentPieces);
        }

        private void AddPresetPieces(Type[][][] currentPieces)
        {
            // A null array or a null entry leaves those slots empty; the array must have no more
            // than three entries.
            if (currentPieces != null)
            {
                for (int i = 0; i < currentPieces.Length; i++)
                {
                    if (currentPieces[i] != null)
                    {
                        _currentPieces[i] = SpawnPresetPiece(currentPieces[i]);
                        _currentPieces[i].transform.localScale = new Vector3(_cubeScale, _cubeScale, 1f);
                        _currentPieces[i].transform.localPosition = new Vector3(_pos[i], 0f, 0f);
                    }
                }
            }
        }

        private Piece SpawnPresetPiece(Type[][] currentPiece)
        {
            _pieceCount++;
            Piece piece = Piece.NewPiece(currentPiece, _board, this);
            return piece;
        }

        public void NewBatch(int count)
        {
            ServiceLocator.GetAudio().PlayEffect(Effect.NEW_BATCH);

            // count must not exceed three. Each piece starts ten units right of its slot and
            // slides left onto it, and each later slot takes 0.1 s longer, so the pieces arrive
            // one after another.
            for (int i = 0; i < count; i++)
            {
                _currentPieces[i] = SpawnNewRandomPiece();
                _currentPieces[i].transform.localScale = new Vector3(_cubeScale, _cubeScale, 1f);
                _currentPieces[i].transform.localPosition = new Vector3(_pos[i] + 10, 0f, 0f);
                LeanTween.moveLocalX(_currentPieces[i].gameObject,
                    _currentPieces[i].transform.localPosition.x - 10, 0.17f + i*0.1f).setEase(LeanTweenType.easeOutCirc);
            }

            // Published once, after every piece of the batch exists.
            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayNew, this));
        }

        private Piece SpawnNewRandomPiece()
        {
            Type[][] randomPiece = _pieceGenerator.GeneratePiece();
            _pieceCount++;
            Piece piece = Piece.NewPiece(randomPiece, _board, this);
            return piece;
        }

        public int GetPieceCount()
        {
            return _pieceCount;
        }

        public void RemovePiece(Piece toRemove, bool toTrash = false)
        {
            var index = 0;
            for (int i = 0; i < 3; i++)
            {
                // The event reports the slot where the piece was found. Without toTrash the piece
                // object stays alive and only the slot is cleared.
                if (_currentPieces[i] != null && _currentPieces[i] == toRemove)
                {
                    index = i;
                    if (toTrash) _currentPieces[index].Destroy();
                    _currentPieces[i] = null;
                    _pieceCount--;
                }
            }

            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayRemove, this, new Dictionary<string, object>
            {
                {"index", index},
                { "removed", toRemove }
            }));
        }

        public bool HasAvailableMove(Grid.Grid grid)
        {
            var gridBlocks = grid.GetGridBlocks();
            for (int i = 0; i < _currentPieces.Length; i++)
            {
                Piece piece = _currentPieces[i];
                if (piece == null) continue;

                // Check if any move of the piece is available
                for (int y = 0; y < gridBlocks.Length; y++)
                {
                    for (int x = 0; x < gridBlocks[y].Length; x++)
                    {
                        GridBlock block = gridBlocks[y][x];
                        if (block != null)
                        {
                            // Every non-null grid cell is tried as an anchor for every piece in
                            // the tray; the first fit ends the search, so false means no remaining
                            // piece fits anywhere.
                            if(_currentPieces[i].CheckAvailableByPos(gridBlocks, x, y))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public PieceData[] GetPieces()
        {
            return _rawPieceData;
        }

        public Type[][][] GetCurrentPieces()
        {
            // Returns the layouts in the same shape AddPresetPieces accepts, with null for empty
            // slots.
            var current = new Type[3][][];

            for (int i = 0; i < _currentPieces.Length; i++)
            {
                current[i] = _currentPieces[i] != null ? _currentPieces[i].GetPieceData() : null;
            }

            return current;
        }

        public Piece[] GetCurrentPieceObjects()
        {
            // Returns the live slot array, not a copy, so writes by callers change the tray.
            return _currentPieces;
        }

        public void Destroy()
        {
            // Destroys the piece objects only; the slots keep their references and the tray's own
            // GameObject is left in place.
            for (int i = 0; i < _currentPieces.Length; i++)
            {
                if (_currentPieces[i] != null)
                {
                    _currentPieces[i].Destroy();
                }
            }
        }
    }
}
