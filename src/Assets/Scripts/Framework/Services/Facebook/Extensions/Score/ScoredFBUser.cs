/*
 * One score entry: user id, display name and score, as FacebookProvider fills it.
 */
namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
    public class ScoredFBUser
    {
        public string id;
        public string Name;
        public long Score;
    }
}
