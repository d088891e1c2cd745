/*
 * Builds and runs the fixed 10 by 10 board of cell objects that pieces are dropped onto. NewGrid
 * creates the container under the board. Init sizes and centres the layout and spawns one
 * GridBlock per cell, then SetInitialBlocks fills the saved cells. After a placement, HitComplete
 * takes every row and column and keeps those whose cells all hold blocks. It hits them with a
 * distance measured from the cells just filled, plays a sound, publishes DestroyLine on the
 * board's message bus, then clears the dirty marks. GetCurrentBlocks returns the occupied cells in
 * the same InitialBlock form that NewGrid accepts.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using AudioService = Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Data;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game.Component.Grid
{
    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// Width in cells of the minimum margin. With cube size 1 and spacing 0.1,
        /// CalculatePositions turns it into (7 + 0.6) / 2 = 3.8.
        /// </summary>
        private const int MIN_MARGIN_BLOCK_SIZE = 7;
        /// <summary>
        /// Cell count per side. _gridBlocks is indexed [row][column], that is [y][x].
        /// </summary>
        private const int GRIDSIZE = 10;
        private Board _board;
        private float _cubesize;
        /// <summary>
        /// DrawBase fills every entry, so after Init no cell in this row-major array is null.
        /// </summary>
        private GridBlock[][] _gridBlocks; // Need this variable to determine space for pieces.
        /// <summary>
        /// The bounds start at opposite extremes so that the first cell CalculatePositions visits
        /// sets each of them.
        /// </summary>
        private int _maxBottom = int.MinValue;
        private int _maxRight = int.MinValue;
        private int _minLeft = int.MaxValue;
        private int _minTop = int.MaxValue;
        private float _leftmost; // The position of the leftmost block.
        private float _minMargin;
        private float _spacing;
        private float _topmost; // The position of the topmost block.
        // This is two things (gameObject and Grid) for now
        // In case it's more complicated later...
        public static Grid NewGrid(InitialBlock[] initialBlocks, Board board)
        {
            GameObject gridController = new GameObject("Base Container");
            gridController.transform.parent = board.gameObject.transform;
            Grid gridComponent = gridController.AddComponent<Grid>();
            // Init must run before SetInitialBlocks, because saved blocks are parented onto cells
            // that Init creates.
            gridComponent.Init(board);
            gridComponent.SetInitialBlocks(initialBlocks);
            return gridComponent;
        }
        private void Init(Board parent)
        {
            _board = parent;
            // Cube size and spacing come from Board statics, which Piece reads too, so grid cells
            // and piece blocks share the same pitch.
            _cubesize = Board.GetCubeSize();
            _spacing = Board.GetSpacing();
            _gridBlocks = new GridBlock[GRIDSIZE][];
            for (int i = 0; i < GRIDSIZE; i++)
            {
                _gridBlocks[i] = new GridBlock[GRIDSIZE];
            }
            // CalculatePositions must precede DrawBase, which places cells from _leftmost,
            // _topmost, _minLeft and _minTop.
            CalculatePositions();
            DrawBase();
        }
        public float GetMaxMargin()
        {
            // Returns the largest of the two half-extents and the minimum margin. With cube size 1
            // and spacing 0.1, the half-width of 5.45 beats the 3.8 minimum.
            return Mathf.Max(Mathf.Abs(_topmost), Mathf.Abs(_leftmost), _minMargin);
        }
        public float GetTopPosition()
        {
            return _topmost;
        }
        public float GetLeftPosition()
        {
            return _leftmost;
        }
        public GridBlock[][] GetGridBlocks()
        {
            return _gridBlocks;
        }
        public Board GetBoard()
        {
            return _board;
        }
        /// <summary>
        /// Each cell's Destroy also destroys its block and unregisters its theme listener.
        /// </summary>
        public void Destroy()
        {
            // Destroy all blocks
            for (int i = 0; i < _gridBlocks.Length; i++)
            {
                for (int j = 0; j < _gridBlocks[i].Length; j++)
                {
                    if (_gridBlocks[i][j] != null)
                    {
                        _gridBlocks[i][j].Destroy();
                    }
                }
            }
        }
        /// <summary>
        /// Every cell is visited, so the bounds always end as 0..9 and width and height both come
        /// out as GRIDSIZE.
        /// </summary>
        private void CalculatePositions()
        {
            //Get max numbers of blocks in each direction
            for (int i = 0; i < GRIDSIZE; i++)
            {
                for (int j = 0; j < GRIDSIZE; j++)
                {
                    if (j < _minLeft)
                        _minLeft = j;
                    if (j > _maxRight)
                        _maxRight = j;
                    if (i < _minTop)
                        _minTop = i;
                    if (i > _maxBottom)
                        _maxBottom = i;
                }
            }
            //Calculate how much space is needed to show all the blocks with spacing
            int width = _maxRight - _minLeft + 1;
            int height = _maxBottom - _minTop + 1;
            // Span is n cubes plus n - 1 gaps. Ten cubes of size 1 with spacing 0.1 give 10.9.
            float gridHeight = (height*_cubesize) + ((height - 1)*_spacing);
            float gridWidth = (width*_cubesize) + ((width - 1)*_spacing);
            _minMargin = ((MIN_MARGIN_BLOCK_SIZE * _cubesize) + (MIN_MARGIN_BLOCK_SIZE - 1) * _spacing) / 2;
            // Centres the grid on the container origin: in that example the left edge is at -10.9
            // / 2 = -5.45 and the top edge at +5.45.
            _leftmost = -gridWidth/2;
            _topmost = gridHeight/2;
        }
        private void DrawBase()
        {
            for (int i = 0; i < GRIDSIZE; i++)
            {
                for (int j = 0; j < GRIDSIZE; j++)
                {
                    GameObject gridBlockController = new GameObject("GridBlock");
                    // Indices are offset by the minimum bounds, which are 0 here, so the layout
                    // index is just (j, i).
                    gridBlockController.transform.position = Util.GetPositionForGridIndex(j - _minLeft, i - _minTop,
                        _leftmost, _topmost, _cubesize, _spacing);
                    gridBlockController.transform.parent = gameObject.transform;
                    GridBlock gridBlockComponent = gridBlockController.AddComponent<GridBlock>();
                        // This is the BASE of the gridblock. The actual cubie is a child.
                    gridBlockComponent.Init(j, i, _cubesize, _spacing, this);
                    _gridBlocks[i][j] = gridBlockComponent;
                }
            }
        }
        private void SetInitialBlocks(InitialBlock[] initialBlocks)
        {
            for (int i = 0; i < initialBlocks.Length; i++)
            {
                // Each saved block is created under the grid at the origin, then snapped onto its
                // cell through the same candidate-and-lock calls pieces use. X and Y address the
                // cell as [Y][X].
                Block block = Block.NewBlock(initialBlocks[i].Type, transform, Vector3.zero, 0, 0);
                block.SetParentCandidate(_gridBlocks[initialBlocks[i].Y][initialBlocks[i].X]);
                block.LockPieceOnCandidate(false);
            }
        }
        public bool IsPlacementAvailable(Pieces.Piece piece)
        {
            // Delegates to the piece, which raycasts to find its anchor cell and, when everything
            // fits, records each block's target cell.
            return piece.CheckAvailable(_gridBlocks);
        }
        public void HitComplete()
        {
            // Order matters. Completeness is read before any hit, and CleanDirt runs last so that
            // HitBlocks can still tell which cells the latest move filled.
            List<List<GridBlock>> blockStrings = GetBlockStrings();
            List<List<GridBlock>> stringsToHit = GetStringsToHit(blockStrings);
            HitBlocks(stringsToHit);
            CleanDirt();
        }
        private List<List<GridBlock>> GetBlockStrings()
        {
            List<List<GridBlock>> outList = new List<List<GridBlock>>();
            List<List<GridBlock>> rowStrings = GetRowStrings();
            outList.AddRange(rowStrings);
            List<List<GridBlock>> colStrings = GetColStrings();
            outList.AddRange(colStrings);
            return outList;
        }
        private List<List<GridBlock>> GetRowStrings()
        {
            List<List<GridBlock>> outList = new List<List<GridBlock>>();
            for (int i = 0; i < _gridBlocks.Length; i++)
            {
                for (int j = 0; j < _gridBlocks[i].Length; j++)
                {
                    // The inner while advances j over non-null cells, so a run ends at a null cell
                    // or at the row end. Since no cell is null, each row yields a single 10-cell
                    // string.
                    var stringOfBlocks = new List<GridBlock>();
                    // TECHNICALLY this only works under the (TRUE) assumption that we will always run out of Grid before we even have indices!
                    while (j < _gridBlocks[i].Length && _gridBlocks[i][j] != null)
                    {
                        stringOfBlocks.Add(_gridBlocks[i][j++]);
                    }
                    if (stringOfBlocks.Count > 0)
                    {
                        outList.Add(stringOfBlocks);
                    }
                }
            }
            return outList;
        }
        private List<List<GridBlock>> GetColStrings()
        {
            List<List<GridBlock>> outList = new List<List<GridBlock>>();
            // Same scan as GetRowStrings, but down column i. With ten non-null rows, each column
            // yields one string.
            for (int i = 0; i < _gridBlocks[0].Length; i++)
            {
                for (int j = 0; j < _gridBlocks.Length; j++)
                {
                    var stringOfBlocks = new List<GridBlock>();
                    // TECHNICALLY this only works under the (TRUE) assumption that we will always run out of Grid before we even have indices!
                    while (j < _gridBlocks.Length && _gridBlocks[j][i] != null)
                    {
                        stringOfBlocks.Add(_gridBlocks[j++][i]);
                    }
                    if (stringOfBlocks.Count > 0)
                    {
                        outList.Add(stringOfBlocks);
                    }
                }
            }
            return outList;
        }
        private static List<List<GridBlock>> GetStringsToHit(List<List<GridBlock>> strings)
        {
            List<List<GridBlock>> outList = new List<List<GridBlock>>();
            foreach (var blockString in strings)
            {
                if (IsStringComplete(blockString))
                {
                    outList.Add(blockString);
                }
            }
            return outList;
        }
        private static bool IsStringComplete(IList<GridBlock> blockString)
        {
            bool allBlocks = true;
            // The update clause stores the current cell's HasBlock result before advancing, and
            // the loop stops at the first false. An empty string stays true. For filled cells [A,
            // B]: read A, read B, i reaches 2, return true.
            for (int i = 0; i < blockString.Count && allBlocks; allBlocks = blockString[i].HasBlock(), i++)
            {
            }
            return allBlocks;
        }
        private void HitBlocks(ICollection<List<GridBlock>> stringsToHit)
        {
            // Origin cells are the dirty ones, meaning those filled since the last CleanDirt. A
            // cell shared by a completed row and column is added only once.
            var originBlocks = new List<GridBlock>();
            // Populate origin blocks (those directly involved in the move.)
            foreach (var blockString in stringsToHit)
            {
                foreach (var block in blockString)
                {
                    if (block.IsDirty() && !originBlocks.Contains(block))
                    {
                        originBlocks.Add(block);
                    }
                }
            }
            // Lets fine the semi-median points of origin blocks
            var medianX = GetMedianX(originBlocks);
            var medianY = GetMedianY(originBlocks);
            foreach (var blockString in stringsToHit)
            {
                foreach (var block in blockString)
                {
                    // A cell in both a completed row and a completed column is reached once per
                    // string, so it gets SetDistanceToEvent and Hit twice.
                    int dX = medianX - block.GetX();
                    int dY = medianY - block.GetY();
                    // Euclidean distance in cells from the centre point: a cell at (1, 0) with
                    // centre (4, 4) gives sqrt(9 + 16) = 5. The value is stored before Hit is
                    // called.
                    float distance = Mathf.Sqrt(dX*dX + dY*dY);
                    block.SetDistanceToEvent(distance);
                    block.Hit();
                }
            }
            if (stringsToHit.Count > 0)
            {
                // The sound depends on how many lines completed: 1 plays BRICK_EXPLODE_1, 2 or 3
                // plays BRICK_EXPLODE_23, 4 plays BRICK_EXPLODE_4, and 5 or more plays
                // BRICK_EXPLODE_5.
                if (stringsToHit.Count > 4)
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.BRICK_EXPLODE_5);
                }
                else if (stringsToHit.Count > 3)
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.BRICK_EXPLODE_4);
                }
                else if (stringsToHit.Count > 1)
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.BRICK_EXPLODE_23);
                }
                else if (stringsToHit.Count == 1)
                {
                    ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.BRICK_EXPLODE_1);
                }
                // Subscribers get the completed strings under "strings" and the origin cells under
                // "origins". Nothing is published when no line completed.
                GetBoard().GetMessageBus().Publish(new Event(Topic.DestroyLine, this, new Dictionary<string, object>
                {
                    {"strings", stringsToHit},
                    {"origins", originBlocks}
                }));
            }
        }
        /// <summary>
        /// Resets every cell's stored distance to 0, undoing what HitBlocks set.
        /// </summary>
        public void ClearDistances()
        {
            for (int i = 0; i < _gridBlocks.Length; i++)
            {
                for (int j = 0; j < _gridBlocks[i].Length; j++)
                {
                    if (_gridBlocks[i][j] != null)
                    {
                        _gridBlocks[i][j].SetDistanceToEvent(0f);
                    }
                }
            }
        }
        private static int GetMedianX(ICollection<GridBlock> blocks)
        {
            int sum = 0;
            foreach (var block in blocks)
            {
                sum += block.GetX();
            }
            // Uses float division before rounding, so an average such as 7 / 2 = 3.5 is rounded
            // rather than truncated.
            return Mathf.RoundToInt((float)sum / blocks.Count);
        }
        private static int GetMedianY(ICollection<GridBlock> blocks)
        {
            int sum = 0;
            foreach (var block in blocks)
            {
                sum += block.GetY();
            }
            return Mathf.RoundToInt((float)sum / blocks.Count);
        }
        /// <summary>
        /// Clears the dirty flag on every cell, so the next HitComplete only sees cells filled
        /// after this point.
        /// </summary>
        private void CleanDirt()
        {
            for (int i = 0; i < _gridBlocks.Length; i++)
            {
                for (int j = 0; j < _gridBlocks[i].Length; j++)
                {
                    if (_gridBlocks[i][j] != null)
                    {
                        _gridBlocks[i][j].Clean();
                    }
                }
            }
        }
        /// <summary>
        /// Snapshots occupied cells in row-major order as (type, x, y), the same form that
        /// SetInitialBlocks reads.
        /// </summary>
        public InitialBlock[] GetCurrentBlocks()
        {
            List<InitialBlock> outList = new List<InitialBlock>();
            for (int i = 0; i < _gridBlocks.Length; i++)
            {
                for (int j = 0; j < _gridBlocks[i].Length; j++)
                {
                    if (_gridBlocks[i][j] != null && _gridBlocks[i][j].HasBlock())
                    {
                        outList.Add(new InitialBlock(_gridBlocks[i][j].GetBlockType(), _gridBlocks[i][j].GetX(),
                            _gridBlocks[i][j].GetY()));
                    }
                }
            }
            return outList.ToArray();
        }
    }
}
