/*
 * Plain data holders describing a board to load: blocks already on the grid with their cell
 * coordinates, weighted piece definitions, the tray's layouts with null for empty slots, and the
 * starting score.
 */
using Assets.Scripts.Game.Component.Blocks;

namespace Assets.Scripts.Game.Data
{
    public class GameData
    {
        public InitialBlock[] InitialBlocks;
        public PieceData[] Pieces;
        public Type[][][] CurrentPieces;
        public int StartingScore;
    }

    public class InitialBlock
    {
        public InitialBlock(Type type, int x, int y)
        {
            this.Type = type;
            this.X = x;
            this.Y = y;
        }

        public Type Type;
        public int X;
        public int Y;
    }

    public class PieceData
    {
        public Type[][] Piece;
        public int Weight;
    }
}
