using System.Collections.Generic;
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData(1, 10)]
        [InlineData(2, 30)]
        [InlineData(3, 60)]
        public void LineBonusOverTheMessageBus(int lines, int points)
        {
            var bus = new MessageBus();
            var score = new ScoreController(bus, 0);
            var strings = new List<List<GridBlock>>();
            for (int i = 0; i < lines; i++)
            {
                strings.Add(new List<GridBlock>());
            }

            bus.Publish(new Event(Topic.DestroyLine, this, new Dictionary<string, object> {{"strings", strings}}));

            Assert.Equal(points, score.GetScore());
        }
    }
}
