/*
 * Builds a draggable piece from a 2D array of block types and handles it from tray to board.
 * NewPiece sets the data, board and tray, then Init sizes the occupied area, spawns one Block per
 * non-empty entry centred on the piece, and adds a pick collider. Controller calls Hold, then
 * SetPosition every frame, then Place or Cancel. CheckAvailable finds the grid cell under the
 * first block, and CheckAvailableByPos tests every block against the grid and records target
 * cells. Place locks the blocks onto those cells, announces BlocksPlace and removes the piece from
 * its tray.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Bridge;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game.Component.Pieces
{
    public class Piece : MonoBehaviour
    {
        /// <summary>
        /// Scales frame time into the Lerp factor used by SetPosition.
        /// </summary>
        private const float DRAG_COEFFICIENT = 25f;
        // Everything needed to make the controllable game-play gems
        private readonly List<Block> _blocks = new List<Block>();
        private Board _board;
        private float _cubesize;
        private float _height;
        private int _maxBottom = int.MinValue;
        private int _maxRight = int.MinValue;
        private int _minLeft = int.MaxValue;
        private int _minTop = int.MaxValue;
        private Type[][] _pieceData;
        private PieceTray _pieceTray;
        private float _spacing;
        /// <summary>
        /// Nullable so Hold can tell a first pick from a re-pick made while a return tween is still
        /// pending.
        /// </summary>
        private Vector3? _startPos;
        private Vector3 _startScale;
        private float _width;
        // Makes the piece, and passes it back.
        public static Piece NewPiece(Type[][] pieceData, Board board, PieceTray aPieceTray)
        {
            GameObject pieceController = new GameObject("Piece");
            Piece pieceComponent = pieceController.AddComponent<Piece>();
            // These fields must be set before Init, which reads _pieceData.
            pieceComponent._pieceData = pieceData;
            pieceComponent._board = board;
            pieceComponent._pieceTray = aPieceTray;
            pieceComponent.Init();
            pieceController.transform.parent = pieceComponent._pieceTray.gameObject.transform;
            pieceController.transform.localPosition = Vector3.zero;
            return pieceComponent;
        }
        private void Init()
        {
            _cubesize = Board.GetCubeSize();
            _spacing = Board.GetSpacing();
            CalculatePositions();
            DrawBlocks();
            AddCollider();
        }
        public void SetPosition(Vector3 pos)
        {
            // Raises the target by the board's drag shift plus half the piece height, minus 0.5,
            // so the piece floats above the pointer. Lerp with deltaTime * 25 covers about 42% of
            // the gap per frame at 60 fps; Lerp clamps t at 1, so below 25 fps the piece snaps
            // straight to the target.
            var posOffset = new Vector3(pos.x, pos.y + _board.GetDragShift() + _height / 2f - 0.5f, pos.z - 0.1f);
            transform.position = Vector3.Lerp(transform.position, posOffset, Time.deltaTime * DRAG_COEFFICIENT);
        }
        private void DisableUI(bool val) {
            UIBridge.PublishEvent(GameEvent.DisableUI, new Dictionary<string, object>
            {
                {"isActive", val}
            });
        }
        public void Hold() {
            DisableUI(false);
            LeanTween.cancel(gameObject);
            _startScale = transform.localScale;
            // If an earlier Cancel tween was interrupted, _startPos is still set and the piece
            // jumps back to it, so home stays the first recorded position.
            if (_startPos != null) {
                transform.position = (Vector3) _startPos;
            }
            else {
                _startPos = transform.position;
            }
            LeanTween.scale(gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
            // While held, the piece has no collider; Cancel adds a fresh one.
            Destroy(gameObject.GetComponent<BoxCollider>());
            foreach (var block in _blocks) {
                block.SetDrag(true);
            }
        }
        public void Cancel() {
            DisableUI(true);
            LeanTween.cancel(gameObject);
            if (_startPos != null) {
                // Tweens back home over 0.2 s and forgets _startPos only when that tween
                // completes.
                LeanTween.move(gameObject, (Vector3)_startPos, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
                    _startPos = null;
                });
            }
            // Scale is restored immediately, not tweened.
            transform.localScale = _startScale;
            AddCollider();
            foreach (var block in _blocks) {
                block.SetDrag(false);
            }
        }
        private void AddCollider() {
            BoxCollider col = gameObject.AddComponent<BoxCollider>();
            // The pick area is a fixed 5 by 5 cell box whatever the shape; cube size 1 and spacing
            // 0.1 give 5.4 per side.
            col.size = new Vector3(5 * _cubesize + 4 * _spacing, 5 * _cubesize + 4 * _spacing, .1f);
        }
        public void Place()
        {
            DisableUI(true);
            var blocks = new List<Block>();
            foreach (Block block in _blocks)
            {
                // Each block locks onto the cell recorded by CheckAvailable's setCandidate pass,
                // so that check must succeed first.
                block.LockPieceOnCandidate();
                blocks.Add(block);
            }
            _board.GetMessageBus().Publish(new Event(Topic.BlocksPlace, this, new Dictionary<string, object>
            {
                {"blocks", blocks.ToArray()}
            }));
            _pieceTray.RemovePiece(this);
            // Destroys only the piece's own GameObject and does not call Destroy on its blocks,
            // unlike the public Destroy.
            DestroyPiece();
        }
        public void RemoveFromPieceTray()
        {
            _pieceTray.RemovePiece(this, true);
            DestroyPiece();
        }
        public float GetWidth()
        {
            return _width;
        }
        public float GetHeight()
        {
            return _height;
        }
        private void DrawBlocks()
        {
            //Draw the actual blocks
            for (int i = 0; i < _pieceData.Length; i++)
            {
                for (int j = 0; j < _pieceData[i].Length; j++)
                {
                    if (BlockNotEmpty(_pieceData[i][j]))
                    {
                        //Make positionVector
                        Vector3 blockPos = Framework.Util.Util.GetPositionForGridIndex(j - _minLeft, i - _minTop, -_width / 2,
                            _height / 2, _cubesize, _spacing);
                        // j and i are the block's column and row in the piece data.
                        Block newBlock = Block.NewBlock(_pieceData[i][j], transform, blockPos, j, i);
                        _blocks.Add(newBlock);
                    }
                }
            }
        }
        private void CalculatePositions()
        {
            //Get max numbers of blocks in each direction
            float size = Board.GetCubeSize();
            float spacing = Board.GetSpacing();
            for (int i = 0; i < _pieceData.Length; i++)
            {
                for (int j = 0; j < _pieceData[i].Length; j++)
                {
                    // Only non-empty entries widen the bounds, so empty padding rows and columns
                    // do not count.
                    if (i < _minTop && BlockNotEmpty(_pieceData[i][j]))
                        _minTop = i;
                    if (i > _maxBottom && BlockNotEmpty(_pieceData[i][j]))
                        _maxBottom = i;
                    if (j < _minLeft && BlockNotEmpty(_pieceData[i][j]))
                        _minLeft = j;
                    if (j > _maxRight && BlockNotEmpty(_pieceData[i][j]))
                        _maxRight = j;
                }
            }
            int width = _maxRight - _minLeft + 1;
            int height = _maxBottom - _minTop + 1;
            if (width > 0 && height > 0)
            {
                //Calculate how much space is needed to show all the blocks with spacing
                _width = (width*size) + ((width - 1)*spacing);
                _height = (height*size) + ((height - 1)*spacing);
            }
        }
        private static bool BlockNotEmpty(Type type)
        {
            return type != Type.Empty;
        }
        public bool CheckAvailable(GridBlock[][] gridBlocks)
        {
            // GridBlock comparison.
            Block block0 = _blocks[0];
            // Casts from the first block along +z for up to 100 units. The cell it hits becomes
            // the anchor for the fit test, which also records candidates.
            var ray = new Ray(block0.GetPosition(), Vector3.forward);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f))
            {
                GridBlock gridBlock = hit.transform.gameObject.GetComponent<GridBlock>();
                if (gridBlock != null)
                    return CheckAvailableByPos(gridBlocks, gridBlock.GetX(), gridBlock.GetY(), true);
            }
            return false;
        }
        public bool CheckAvailableByPos(GridBlock[][] gridBlocks, int x, int y, bool setCandidate = false)
        {
            // If the val is easier, we can just compare within the grid...
            Block anyBlock = _blocks[0];
            int stableX = anyBlock.GetX(); // This should be always the 0.
            int stableY = anyBlock.GetY();
            int goalX = x;
            int goalY = y;
            foreach (Block b in _blocks)
            {
                // I am trying to align the true center of the piece with the block position.
                int myRelX = (stableX - b.GetX());
                int myRelY = (stableY - b.GetY());
                // Each block keeps its offset from the first block. With the first block at (1,
                // 0), another at (2, 1) and anchor (4, 5), the relative offset is (-1, -1) and the
                // target is (5, 6).
                int myAprX = goalX - myRelX;
                int myAprY = goalY - myRelY;
                // A target that is out of range, missing or occupied rejects the whole piece.
                if (myAprY < 0 || myAprY >= gridBlocks.Length || myAprX < 0 || myAprX >= gridBlocks[myAprY].Length ||
                    gridBlocks[myAprY][myAprX] == null || !gridBlocks[myAprY][myAprX].IsAvailable(b))
                {
                    return false;
                }
                if (setCandidate)
                {
                    b.SetParentCandidate(gridBlocks[myAprY][myAprX]);
                }
            }
            return true;
        }
        public void Destroy()
        {
            // Destroy all blocks
            for (int i = 0; i < _blocks.Count; i++)
            {
                // Unlike DestroyPiece, this also destroys every block before the piece object.
                _blocks[i].Destroy();
            }
            Destroy(gameObject);
        }
        public Type[][] GetPieceData()
        {
            return _pieceData;
        }
        public Block[] GetBlocks()
        {
            return _blocks.ToArray();
        }
        private void DestroyPiece()
        {
            Destroy(gameObject);
        }
    }
}
