/*
 * Posts a score to a leaderboard service and shows it.
 */
namespace Assets.Scripts.Framework.Services
{
    public interface GameService
    {
        void postScore(long score);
        void showLeaderboard();
    }
}
