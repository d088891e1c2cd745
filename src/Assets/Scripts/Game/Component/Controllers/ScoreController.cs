/*
 * Keeps the running score for one board by subscribing to placement, block kill and line destroy
 * events on the shared bus. Each scoring event goes through AddScore, which adds the points and
 * publishes the new total as ScoreUpdate. The constructor also passes the starting score through
 * AddScore, so a restored game announces its saved total at once.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.MBus;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Controllers
{
    internal class ScoreController : Subscriber
    {
        private readonly MessageBus _messageBus;
        private int _score;

        public ScoreController(MessageBus messageBus, int startingScore)
        {
            _messageBus = messageBus;
            _messageBus.Subscribe(Topic.BlocksPlace, this);
            _messageBus.Subscribe(Topic.BlockKill, this);
            _messageBus.Subscribe(Topic.DestroyLine, this);

            AddScore(startingScore);
        }

        public void OnEvent(Event anEvent)
        {
            switch (anEvent.Topic)
            {
                case Topic.BlocksPlace:

                    OnBlocksPlace(anEvent);
                    break;
                case Topic.BlockKill:
                    OnBlockDestroy(anEvent);
                    break;
                case Topic.DestroyLine:
                    OnLineDestroy(anEvent);
                    break;
            }
        }

        public int GetScore()
        {
            return _score;
        }

        private void OnLineDestroy(Event anEvent)
        {
            var destroyedBlocks = (List<List<Grid.GridBlock>>)anEvent.Data["strings"];
            int blocks = 0;
            // Each cleared line is worth 10, and the loop adds 0, 10, 20 and so on for each line
            // after the first: 1 line gives 10, 2 give 30, 3 give 60.
            int totalPoints = destroyedBlocks.Count*10;

            for (int i = 0; i < destroyedBlocks.Count; i++)
            {
                totalPoints += blocks * 10;
                blocks++;
            }

            AddScore(totalPoints);
        }

        private void OnBlocksPlace(Event anEvent)
        {
            var blocks = anEvent.Data["blocks"] as Block[];
            // Placement scores one point per block in the "blocks" array, e.g. 4 for a four-block
            // piece.
            AddScore(blocks.Length);
        }

        private void OnBlockDestroy(Event anEvent)
        {
        }

        private void AddScore(int points)
        {
            _score += points;

            IDictionary<string, object> pointsData = new Dictionary<string, object>();
            pointsData.Add("score", _score);

            // The ScoreUpdate payload holds the running total under "score", not the points just
            // added.
            _messageBus.Publish(new Event(Topic.ScoreUpdate, this, pointsData));
        }
    }
}
