/*
 * Block and piece kinds; Empty is zero, so default(Type) is Empty. The names also form theme
 * sprite names.
 */
namespace Assets.Scripts.Game.Component.Blocks
{
    public enum Type
    {
        Empty = 0,
        Piece_1x1,
        Piece_2x1,
        Piece_3x1,
        Piece_4x1,
        Piece_5x1,
        Piece_2x2,
        Piece_3x3,
        Piece_ShortCorner,
        Piece_LongCorner
    }
}
