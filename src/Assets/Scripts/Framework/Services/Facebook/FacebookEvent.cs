/*
 * Events FacebookProvider announces: after a full login and on a score update.
 */
namespace Assets.Scripts.Framework.Services.Facebook
{
    public enum FacebookEvent
    {
        LOGGED_IN,
        SCORE_UPDATE
    }
}
