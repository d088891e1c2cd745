/*
 * Sound effect names; AudioProvider loads each from an Audio resource named exactly like the
 * member.
 */
namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    public enum Effect
    {
        CLICK,
        PLAY_BTN,
        MOVE_SUCCESS,
        MOVE_FAIL,
        NEW_BATCH,
        NEW_RECORD,
        GAMEOVER,
        GAMEOVER_HISCORE,
        BRICK_EXPLODE_1,
        BRICK_EXPLODE_23,
        BRICK_EXPLODE_4,
        BRICK_EXPLODE_5
    }
}
